namespace Stingray.Logging.API
{
    /// <summary>
    /// Severity of a log message, from the most verbose to the most severe. A channel writes the
    /// messages at or above its level.
    /// </summary>
    public enum Level
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
