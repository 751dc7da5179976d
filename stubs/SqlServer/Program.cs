// Stand-in for SQL Server, which can't be had here: listens on 127.0.0.1 (port from the first
// argument, default 1433) and runs the SQL files named by the other arguments at start.
using Quantum.Platform.Stubs.SqlServer;

await new SqlServerStandIn(args.Skip(1).Select(File.ReadAllText)).Listen(args.Length > 0 ? int.Parse(args[0]) : 1433);
