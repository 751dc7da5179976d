// Stand-in for SQL Server: one in-memory SQLite database that runs the T-SQL the project sends,
// rewritten where the two dialects differ, and a TDS listener on 127.0.0.1 in front of it.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Quantum.Platform.Stubs.SqlServer;

/// <summary>
/// Stand-in for SQL Server: keeps one in-memory SQLite database, on which requests from all
/// connections take turns, and serves it over TDS.
/// </summary>
internal sealed class SqlServerStandIn
{
    readonly SqliteConnection db = new("Data Source=:memory:");

    internal SqlServerStandIn(IEnumerable<string> scripts)
    {
        db.Open();
        db.CreateFunction("DATEPART", (string part, string? date) => date is null ? (long?)null : part.ToLowerInvariant() switch
        {
            "year" => Date(date).Year,
            "month" => Date(date).Month,
            _ => throw new NotSupportedException($"DATEPART {part}")
        });
        db.CreateFunction("DATENAME", (string part, string? date) => date is null ? null : part.Equals("month", StringComparison.OrdinalIgnoreCase)
            ? Date(date).ToString("MMMM", CultureInfo.InvariantCulture) : throw new NotSupportedException($"DATENAME {part}"));
        foreach (var script in scripts)
        {
            using var command = new SqliteCommand(script, db);
            command.ExecuteNonQuery();
        }
    }

    /// <summary>Starts listening before it returns, then serves each connection on its own task.</summary>
    internal async Task Listen(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on {listener.LocalEndpoint}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => new TdsSession(client.GetStream(), this).Run());
        }
    }

    /// <summary>Runs a statement with named parameters; returns its result sets and, where it has none, the rows it changed.</summary>
    internal (List<(string[] Names, List<object?[]> Rows)> Sets, int Affected) Run(string sql, IEnumerable<(string Name, object? Value)> parameters)
    {
        lock (db)
        {
            using var command = new SqliteCommand(ToSqlite(sql), db);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            using var reader = command.ExecuteReader();
            var sets = new List<(string[], List<object?[]>)>();
            do
            {
                if (reader.FieldCount == 0)
                    continue;
                var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                var rows = new List<object?[]>();
                while (reader.Read())
                    rows.Add(Enumerable.Range(0, names.Length).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                sets.Add((names, rows));
            } while (reader.NextResult());
            return (sets, reader.RecordsAffected);
        }
    }

    static DateTime Date(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>Rewrites just the T-SQL that the project's statements use and SQLite reads otherwise.</summary>
    static string ToSqlite(string sql)
    {
        sql = Regex.Replace(sql, @"\bTOP\s+1\b", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\b(DATEPART|DATENAME)\s*\(\s*(\w+)\s*,", "$1('$2',", RegexOptions.IgnoreCase);
        sql = sql.Replace("+''+", "||''||");
        var select = Regex.Match(sql, @"^\s*SELECT\s", RegexOptions.IgnoreCase);
        if (!select.Success)
            return sql;
        var items = new List<string>();
        int depth = 0, start = select.Length, i = start;
        for (var quoted = false; i < sql.Length; i++)
        {
            var c = sql[i];
            if (c == '\'')
                quoted = !quoted;
            else if (quoted)
                continue;
            else if (c == '(')
                depth++;
            else if (c == ')')
                depth--;
            else if (depth == 0 && c == ',')
            {
                items.Add(sql[start..i]);
                start = i + 1;
            }
            else if (depth == 0 && Regex.IsMatch(sql[(i - 1)..Math.Min(i + 5, sql.Length)], @"^\WFROM\b", RegexOptions.IgnoreCase))
                break;
        }
        items.Add(sql[start..i]);
        var list = items.Select(item => Regex.Replace(item, @"^(\s*)(\[[^\]]+\]|\w+)\s*=(.*)$", "$1$3 AS $2", RegexOptions.Singleline));
        return sql[..select.Length] + string.Join(",", list) + " " + sql[i..];
    }
}
