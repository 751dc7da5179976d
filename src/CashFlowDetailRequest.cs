namespace Quantum.Platform.Application;

/// <summary>
/// What a cash-flow detail report runs: its date range, the per-source queries, the fields
/// that their columns fill by position, which of the reader's rules apply, and the caller's filter.
/// </summary>
public sealed record CashFlowDetailRequest(DateTime From, DateTime To, IReadOnlyList<string> Queries, IReadOnlyList<string> Fields, bool ApplyCustomerAccess, bool OrderByDueDate, bool SkipZeroRows, object Filter);
