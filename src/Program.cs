/*
 * Serves one GET endpoint that binds company and the date range from the query string, runs the
 * daily detail reader inside one transaction with a timeout of 30 and CustomerAccess.All, whose
 * Allows accepts every account code, then commits and returns the result.
 */
using Microsoft.Data.SqlClient;
using Quantum.Platform.Application;
using Quantum.Platform.Contracts;
using Quantum.Platform.Server;

var app = WebApplication.CreateBuilder(args).Build();

app.MapGet("/reports/daily-cash-flow/detail", async (string company, [AsParameters] DailyCashFlowFilter filter, IConfiguration config, CancellationToken ct) =>
{
    await using var c = new SqlConnection(config.GetConnectionString("Default"));
    await c.OpenAsync(ct);
    await using var tx = (SqlTransaction)await c.BeginTransactionAsync(ct);
    var result = await DailyCashFlowDetailReader.Read(c, tx, 30, company, filter, CustomerAccess.All, ct);
    await tx.CommitAsync(ct);
    return result;
});

app.Run();
