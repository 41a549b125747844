/*
 * Sets up and registers a media button receiver with activate and deactivate session callbacks,
 * registers audio focus with change events, and releases these resources.
 */
using System;
using Cyrodor.UI.Android.API.Service;

namespace Cyrodor.UI.Android.API.Player
{
    public interface IAudioNotificationManager
    {
        event EventHandler<AudioFocusChangedArgs> AudioFocusChanged;

        void InitializeMediaButtonReceiver(Action activateMediaSessionAction, Action deactivateMediaSessionAction);

        void RegisterMediaButtonReceiver();

        void RegisterAudioFocus();

        void ReleaseResources();
    }
}
