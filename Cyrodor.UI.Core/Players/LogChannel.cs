namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Logging channel definition for shared.player package.
	/// </summary>
	public static class LogChannel
	{
		#region Constants

		/// <summary>
		/// Log channel name for the player package.
		/// </summary>
		public const string AUDIO_CHANNEL = "stingray_player";

		#endregion
	}
}
