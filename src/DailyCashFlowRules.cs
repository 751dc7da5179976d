namespace Quantum.Platform.Application;

/// <summary>
/// The daily cash-flow report's fields, in the column order of its queries.
/// </summary>
public static class DailyCashFlowRules
{
    public static readonly IReadOnlyList<string> DetailFields = new[]
    {
        "Tip", "Vade", "Borc", "Ay", "Yil", "Odeme", "Tahsilat", "Banka", "CariHesap", "ProjeKodu",
        "ProjeAciklamasi", "DovizliOdeme", "DovizliTahsilat", "DovizTuruYazi", "Aciklama", "CariHesapKodu"
    };
}
