using System;

using Android.Media;

using Cyrodor.UI.Android.Implementation;
using Cyrodor.UI.Android.Implementation.Player;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API.Player
{
    /// <summary>
    /// Player factory.
    /// </summary>
    public static class PlayerFactory
    {
        /// <summary>
        /// Registers the concrete wrappers before any factory method resolves the interfaces.
        /// </summary>
        static PlayerFactory()
        {
            ObjectFactory.AddItem<IAudioManagerWrapper>(() => new AudioManagerWrapperImpl());
            ObjectFactory.AddItem<IMediaPlayerWrapper>(() => new MediaPlayerWrapperImpl());
        }

        /// <summary>
        /// Creates the audio notification.
        /// </summary>
        /// <returns>The audio notification.</returns>
        /// <param name="audioManager">Audio manager.</param>
        /// <param name="activateMediaSessionAction">Activate media session action.</param>
        /// <param name="deactivateMediaSessionAction">Deactivate media session action.</param>
        public static IAudioNotificationManager CreateAudioNotification(AudioManager audioManager, Action activateMediaSessionAction, Action deactivateMediaSessionAction)
        {
            // The wrapper gets its AudioManager before being handed to the notification manager.
            var audioManagerWrapper = ObjectFactory.CreateAbstract<IAudioManagerWrapper>();
            audioManagerWrapper.AudioManager = audioManager;
            var audioNotificationManager = ObjectFactory.Create<AudioNotificationManager>();
            audioNotificationManager.AudioManagerWrapper = audioManagerWrapper;
            // Called last, once the wrapper is assigned. The two actions are passed through for
            // activating and deactivating the media session.
            audioNotificationManager.InitializeMediaButtonReceiver(activateMediaSessionAction, deactivateMediaSessionAction);
            return audioNotificationManager;
        }

        /// <summary>
        /// Creates the media player wrapper.
        /// </summary>
        /// <returns>The media player wrapper.</returns>
        /// <param name="mediaPlayer">Media player.</param>
        public static IMediaPlayerWrapper CreateMediaPlayerWrapper(MediaPlayer mediaPlayer)
        {
            // The wrapper is returned holding the given MediaPlayer. The player itself is not
            // created here.
            var mediaPlayerWrapper = ObjectFactory.CreateAbstract<IMediaPlayerWrapper>();
            mediaPlayerWrapper.MediaPlayer = mediaPlayer;

            return mediaPlayerWrapper;
        }
    }
}
