namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Interface for the delegate to listen to audio player events
	///
	/// </summary>
	public interface IMediaPlayerStateChange
	{
		/// <summary>
		/// Called when the source media player encounters an error.
		/// 
		/// </summary>
		void OnMediaPlayerError(string songId);

		/// <summary>
		/// Called when the audio player finished its playback (last song, no more songs in the queue).
		/// 
		/// </summary>
		void OnMediaPlayerPlayEnded(string songId);

		/// <summary>
		/// Called when the media player is preparing the audio source data.
		/// 
		/// </summary>
		void OnMediaPlayerPreparing(string songId);

		/// <summary>
		/// Called when the audio source media player finished buffering the audio data.
		/// 
		/// </summary>
		void OnMediaPlayerReadyToPlay(string songId);
	}
}
