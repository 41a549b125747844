/*
 * Logging channel name shared by this library's log messages.
 */
namespace MeldaVex.API
{
    public static class Constants
    {
        public const string LOGGING_CHANNEL = "meldavex";
    }
}
