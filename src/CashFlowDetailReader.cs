/*
 * All queries' rows are gathered into one list before any rule runs, so the access filter, the
 * zero-amount skip and the due-date sort act across every source together; the rules stay lazy
 * until the final ToList.
 */
using Microsoft.Data.SqlClient;
using Quantum.Platform.Application;
using Quantum.Platform.Contracts;

namespace Quantum.Platform.Server;

/// <summary>
/// Runs a cash-flow detail report's queries for one company and date range, reads each row by
/// position into the request's fields, and applies the rules that the request asks for.
/// </summary>
internal static class CashFlowDetailReader
{
    internal static async Task<ReportResult> Read(SqlConnection c, SqlTransaction tx, int timeout, string company, CashFlowDetailRequest request, CustomerAccess access, CancellationToken ct)
    {
        var read = new List<object?[]>();
        foreach (var sql in request.Queries)
        {
            await using var command = new SqlCommand(sql, c, tx) { CommandTimeout = timeout };
            command.Parameters.AddWithValue("@TARIHBAS", request.From);
            command.Parameters.AddWithValue("@TARIHBIT", request.To);
            command.Parameters.AddWithValue("@company", company);
            await using var reader = await command.ExecuteReaderAsync(ct);
            while (await reader.ReadAsync(ct))
            {
                // Each query must return at least Fields.Count columns, in the order of Fields;
                // extra columns are never read, and fewer make the read throw.
                var row = new object?[request.Fields.Count];
                for (var i = 0; i < row.Length; i++)
                    row[i] = await reader.IsDBNullAsync(i, ct) ? null : reader.GetValue(i);
                read.Add(row);
            }
        }

        IEnumerable<object?[]> rows = read;
        var fields = request.Fields.ToList();
        // IndexOf gives -1 for a name missing from Fields, so a rule that needs that field fails
        // with an index error once the rows are enumerated.
        int accountCode = fields.IndexOf("CariHesapKodu"), payment = fields.IndexOf("Odeme"), receipt = fields.IndexOf("Tahsilat"), due = fields.IndexOf("Vade");
        // A null or non-string account code is checked as the empty string.
        if (request.ApplyCustomerAccess)
            rows = rows.Where(r => access.Allows(r[accountCode] as string ?? ""));
        // A null amount counts as zero; a row is dropped only when both payment and receipt are
        // zero.
        if (request.SkipZeroRows)
            rows = rows.Where(r => !(IsZero(r[payment]) && IsZero(r[receipt])));
        // OrderBy is stable, so rows with equal due dates keep the order of the queries that read
        // them.
        if (request.OrderByDueDate)
            rows = rows.OrderBy(r => r[due]);
        return new ReportResult(request.Fields, rows.ToList(), request.Filter);
    }

    static bool IsZero(object? value) => value is null || Convert.ToDecimal(value) == 0;
}
