using System;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Provides the interface to one specific media player, to a specific URL, no internal playlist.
	/// </summary>
	public interface IMediaPlayer : IDisposable
	{
		/// *************************************************************************************************
		/// PUBLIC PROPERTIES
		///
		/// 
		/// <summary>
		/// Gets the current media player playing position.
		/// 
		/// </summary>
		TimeSpan CurrentPosition { get; }

		/// <summary>
		/// Get media player identifier.
		/// 
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Get media player buffering status.
		/// 
		/// </summary>
		bool IsBufferingCompleted { get; }

		/// <summary>
		/// Get media player preparation status.
		/// 
		/// </summary>
		bool IsPrepared { get; }

		/// <summary>
		/// Set and get the media player state change delegate.
		/// 
		/// </summary>
		IMediaPlayerStateChange Callback { get; set; }

		/// <summary>
		/// Gets or sets the media player offset.
		/// 
		/// </summary>
		int Offset { get; set; }

		/// <summary>
		/// Buffers the media player's audio data.
		/// 
		/// </summary>
		void Prepare(bool playWhenReady);

		/// <summary>
		/// Initializes and registers the source song to the currently managed media player instance.
		/// 
		/// </summary>
		void Setup(string url, string songId, IMediaPlayerStateChange stateChangeDelegate, bool inAlarmMode);

		/// <summary>
		/// Sets the audio source player's volume.
		/// 
		/// </summary>
		void SetVolume(float value);

		/// <summary>
		/// Stops the playback of a media player instance.
		/// 
		/// </summary>
		void Stop();
	}
}
