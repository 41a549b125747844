using System;
using System.ComponentModel;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Provides the interface to access Android.Media.MediaPlayer to play audio in the app and handle audio events like phone call
	///
	/// </summary>
	public interface IAudioPlayer : INotifyPropertyChanged
	{
		/// *************************************************************************************************
		/// PUBLIC PROPERTIES
		///
		/// 
		/// <summary>
		/// Gets the current duration of the loaded media file
		///
		/// </summary>
		TimeSpan CurrentTime { get; }

		/// <summary>
		/// Gets or sets alarm mode. When true the out volume uses stream alarm which ignores the DND mode.
		///
		/// </summary>
		bool AlarmModeEnabled { get; set; }

		/// <summary>
		/// Gets the playing status of the available media player.
		/// 
		/// </summary>
		AudioPlayerStatus Status { get; }

		/// <summary>
		/// Gets a value indicating whether the media player supports seeking.
		/// 
		/// </summary>
		bool SupportSeek { get; }

		/// <summary>
		/// Gets or sets the current music player volume.
		///
		/// </summary>
		float Volume { get; set; }

		/// <summary>
		/// Removes every source registered with SetSourceUri.
		/// </summary>
		void ClearAllSources();

		/// <summary>
		/// Starts the currently managed media player resources for audio playback.
		/// 
		/// </summary>
		void Play();

		/// <summary>
		/// Tells the native player to release all the native audio resources, and listeners
		///
		/// </summary>
		void Release();

		/// <summary>
		/// Registers the song URL to the current audio player to be played.
		///
		/// </summary>
		void SetSourceUri(int position, Uri url, string id, int offsetInMs);

		/// <summary>
		/// Stops the playback of the available audio player instances.
		///
		/// </summary>
		void Stop();

		/// <summary>
		/// Switch the listening mode of the audio player.
		/// 
		/// </summary>
		void SwitchListeningMode(ListeningMode listeningMode);

		/// <summary>
		/// Raised when playback ends.
		/// </summary>
		event EventHandler<EndedEventArgs> Ended;
	}
}
