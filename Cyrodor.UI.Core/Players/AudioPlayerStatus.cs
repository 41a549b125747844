namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Identify the status of the AudioPlayer instance.
	/// </summary>
	public enum AudioPlayerStatus
	{
		/// <summary>
		/// Loading is reported while a source is prepared before playback starts.
		/// </summary>
		Loading,
		Playing,
		Stopped
	}
}
