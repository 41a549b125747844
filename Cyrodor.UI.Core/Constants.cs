namespace Cyrodor.UI.Core
{
	/// <summary>
	/// Defines constants used accross StingrayUI.
	/// </summary>
	public static class Constants
	{
		#region Constants

		/// <summary>
		/// Defines the iso format used to convert dates into strings.
		/// </summary>
		public const string DATETIME_TO_STRING_ISO_FORMATTER = "yyyy-MM-ddTHH:mm:ss";

		/// <summary>
		/// Defines the logging channel used by Stingray.UI.Core.
		/// </summary>
		public const string LOGGING_CHANNEL = "stingray_ui_core";

		#endregion
	}
}
