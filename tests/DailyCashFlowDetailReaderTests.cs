using Microsoft.Data.SqlClient;
using Quantum.Platform.Application;
using Quantum.Platform.Contracts;
using Quantum.Platform.Stubs.SqlServer;
using Xunit;

namespace Quantum.Platform.Server.Tests;

/// <summary>
/// The daily cash-flow detail report, called as src/Program.cs calls it, on rows that go in through
/// SqlClient with parameters to the SQL Server stand-in.
/// </summary>
public sealed class DailyCashFlowDetailReaderTests
{
    const string ConnectionString = "Server=localhost,14330;Database=Quantum;User Id=quantum;Password=quantum;Encrypt=false";
    const string Cheque = "INSERT INTO Cekler (Tur, Durumu, Vade, Tutar, DovizTutari, DovizTuru, VerilenCariId, SirketKodu) VALUES (2, 0, @p0, @p1, @p1, 1, @p2, @p3)";
    const string OtherPayment = "INSERT INTO DigerOdemeVeAlacaklar (Grup, Tarih, Odeme, Alacak, SirketKodu) VALUES (@p0, @p1, @p2, 0, @p3)";

    /// <summary>
    /// Listen opens the port before its first await, so the server is reachable when the
    /// constructor returns; the discarded task never ends.
    /// </summary>
    static DailyCashFlowDetailReaderTests() => _ = new SqlServerStandIn([File.ReadAllText("schema.sql")]).Listen(14330);

    [Fact]
    public async Task Reads_the_company_s_rows_of_every_source_in_the_range_by_due_date()
    {
        await Insert("INSERT INTO Cariler (CariId, Kodu) VALUES (1, @p0)", "C1");
        await Insert("INSERT INTO Dovizturleri (DovizTuru, MerkezBankasıKodu) VALUES (1, @p0), (2, @p1)", "TRY", "USD");
        await Insert(Cheque, new DateTime(2026, 12, 20), 1500.50m, 1, "A1");
        await Insert(Cheque, new DateTime(2027, 1, 5), 900m, 1, "A1");
        await Insert(Cheque, new DateTime(2026, 12, 20), 800m, 1, "B1");
        await Insert("INSERT INTO Senetler (Tur, Durumu, Vade, Tutar, DovizTutari, DovizTuru, VerenCariId, SirketKodu) VALUES (1, 0, @p0, @p1, @p1, 1, 1, @p2)", new DateTime(2026, 12, 3), 700m, "A1");
        await Insert("INSERT INTO Kredi (Id, DovizTuru) VALUES (1, 2)");
        await Insert("INSERT INTO DovizKurlari (DovizTuru, Tarih, AlisKuru) VALUES (2, @p0, 30), (2, @p1, 35.5)", new DateTime(2026, 11, 1), new DateTime(2026, 12, 1));
        await Insert("INSERT INTO KrediOdemePlani (KrediId, Vade, TaksitTutari, OdenenTutar, SirketKodu) VALUES (1, @p0, 1000, 200, @p1)", new DateTime(2026, 12, 10), "A1");
        await Insert(OtherPayment, "Kira", new DateTime(2026, 12, 15), 250m, "A1");

        // The January cheque is outside the range and the B1 cheque belongs to another company;
        // the credit's 28400 is the unpaid 800 (1000 − 200) times the 35.5 rate, and the rows
        // follow due dates 3, 10, 15 and 20 December.
        Assert.Equal(new[]
        {
            "Müşteri Senetleri|12-Aralik|2026|0|700|0|TRY|C1",
            "Ödenecek Kredi Taksitleri|12-Aralik|2026|28400|0|800|USD|",
            "Kira|12-Aralik|2026|250|0|250|TRY|",
            "Borç Çekleri|12-Aralik|2026|1500.5|0|1500.5|TRY|C1",
        }, await Report("A1", CustomerAccess.All));
    }

    [Fact]
    public async Task Keeps_only_the_allowed_accounts_and_skips_rows_with_no_amount()
    {
        await Insert("INSERT INTO Cariler (CariId, Kodu) VALUES (11, @p0), (12, @p1)", "C11", "C12");
        await Insert(Cheque, new DateTime(2026, 12, 7), 100m, 11, "R1");
        await Insert(Cheque, new DateTime(2026, 12, 7), 200m, 12, "R1");
        await Insert(Cheque, new DateTime(2026, 12, 7), 0m, 11, "R1");
        await Insert(OtherPayment, "Kira", new DateTime(2026, 12, 7), 300m, "R1");

        // Only the C11 cheque of 100 may remain, so the C12 cheque, the zero-amount cheque and the
        // Kira row must all be left out.
        var row = Assert.Single(await Report("R1", new CustomerAccess(new HashSet<string> { "C11" })));
        Assert.StartsWith("Borç Çekleri|12-Aralik|2026|100|0|100|", row);
        Assert.EndsWith("|C11", row);
    }

    static async Task Insert(string sql, params object[] values)
    {
        await using var c = new SqlConnection(ConnectionString);
        await c.OpenAsync();
        await using var command = new SqlCommand(sql, c);
        for (var i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue($"@p{i}", values[i]);
        await command.ExecuteNonQueryAsync();
    }

    static async Task<string[]> Report(string company, CustomerAccess access)
    {
        await using var c = new SqlConnection(ConnectionString);
        await c.OpenAsync();
        await using var tx = (SqlTransaction)await c.BeginTransactionAsync();
        var result = await DailyCashFlowDetailReader.Read(c, tx, 30, company, new DailyCashFlowFilter(new(2026, 12, 1), new(2026, 12, 31)), access, CancellationToken.None);
        await tx.CommitAsync();
        // The indexes pick Tip, Ay, Yil, Odeme, Tahsilat, DovizliOdeme, DovizTuruYazi and
        // CariHesapKodu in DetailFields order; Convert.ToDecimal makes amounts print alike whether
        // they come back as integers or floating-point values.
        return result.Rows.Select(r => FormattableString.Invariant(
            $"{r[0]}|{r[3]}|{r[4]}|{Convert.ToDecimal(r[5])}|{Convert.ToDecimal(r[6])}|{Convert.ToDecimal(r[11])}|{r[13]}|{r[15]}")).ToArray();
    }
}
