namespace Quantum.Platform.Contracts;

/// <summary>
/// A report's rows, each row's values in the order of Fields (a database NULL as null),
/// with the filter that the report ran for.
/// </summary>
public sealed record ReportResult(IReadOnlyList<string> Fields, IReadOnlyList<object?[]> Rows, object Filter);
