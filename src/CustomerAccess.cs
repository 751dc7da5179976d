namespace Quantum.Platform.Application;

/// <summary>
/// The account codes (CariHesapKodu) that a caller may see; null AccountCodes means every account.
/// </summary>
public sealed record CustomerAccess(IReadOnlySet<string>? AccountCodes)
{
    public static readonly CustomerAccess All = new((IReadOnlySet<string>?)null);

    public bool Allows(string accountCode) => AccountCodes is null || AccountCodes.Contains(accountCode);
}
