/*
 * Exception that carries a key and an integer status alongside its message, both fixed at
 * construction.
 */
namespace Quantum.Platform.Server;

internal sealed class DealerInvoiceWarningException : Exception
{
    public DealerInvoiceWarningException(string key, string message, int status)
        : base(message)
    {
        Key = key;
        Status = status;
    }

    internal string Key { get; }
    internal int Status { get; }
}
