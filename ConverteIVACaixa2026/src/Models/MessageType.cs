namespace ConverteIVACaixa2026.Models
{
    /// <summary>Severity of a <see cref="ValidationMessage"/>; only Error blocks the execution.</summary>
    public enum MessageType
    {
        Info,
        Warning,
        Error
    }
}
