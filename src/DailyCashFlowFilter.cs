namespace Quantum.Platform.Contracts;

/// <summary>
/// The date range that the daily cash-flow report is asked for.
/// </summary>
public sealed record DailyCashFlowFilter(DateTime From, DateTime To);
