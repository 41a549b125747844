namespace Cyrodor.UI.Android.API
{
    /// <summary>
    /// Shared Constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Cyrodor LoggingChannel for Cyrodor UI Android. 
        /// </summary>
        public const string LOGGING_CHANNEL = "cyrodor_ui_android";
    }
}
