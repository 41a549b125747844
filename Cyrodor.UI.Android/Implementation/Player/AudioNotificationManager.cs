/*
 * Requests Android audio focus for music playback, turns each focus change into an
 * AudioFocusChanged event, and switches a media session on or off through two actions the caller
 * supplies. InitializeMediaButtonReceiver stores those actions and activates the session at once;
 * a permanent loss of focus deactivates it, and any gain reactivates it. The isRegistered flag
 * makes each action run only on a real transition. ReleaseResources undoes all of this, after
 * which the actions must be supplied again.
 */
using System;
using System.Linq;
using Android.Media;
using Cyrodor.UI.Android.API.Player;

namespace Cyrodor.UI.Android.Implementation.Player {
    /** <inheritdoc cref="IAudioNotificationManager" />*/
    internal class AudioNotificationManager : IAudioNotificationManager {
        /// <summary>
        /// Shared event arguments: every raise of a given focus kind passes this same instance.
        /// </summary>
        private static readonly AudioFocusChangedArgs AUDIO_GAIN_EVENT = new AudioFocusChangedArgs { Focus = AudioFocusType.Gain };
        private static readonly AudioFocusChangedArgs AUDIO_LOST_EVENT = new AudioFocusChangedArgs { Focus = AudioFocusType.Lost };
        private static readonly AudioFocusChangedArgs AUDIO_LOST_TRANSIENT = new AudioFocusChangedArgs { Focus = AudioFocusType.LostTransient };
        private static readonly AudioFocusChangedArgs AUDIO_LOST_TRANSIENT_DUCK = new AudioFocusChangedArgs { Focus = AudioFocusType.LostTransientDuck };
        private Action activateMediaSession;
        private Action deactivateMediaSession;
        private bool isRegistered;
        private AudioManager.IOnAudioFocusChangeListener listener;
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        private EventHandler<AudioFocusChangedArgs> audioFocusChanged = delegate {};


        /** <inheritdoc cref="IAudioNotificationManager.AudioManagerWrapper" />*/
        public IAudioManagerWrapper AudioManagerWrapper { get; set; }


        /** <inheritdoc cref="IAudioNotificationManager.InitializeMediaButtonReceiver" />*/
        public void InitializeMediaButtonReceiver(Action activateMediaSessionAction, Action deactivateMediaSessionAction) {
            activateMediaSession = activateMediaSessionAction;
            deactivateMediaSession = deactivateMediaSessionAction;
            RegisterMediaKey();
        }

        /** <inheritdoc cref="IAudioNotificationManager.RegisterAudioFocus" />*/
        public void RegisterAudioFocus() {
            // The listener is built once and reused, so repeated calls re-request focus with the
            // same callback object.
            if (listener == null) {
                listener = new FocusChangeListener(OnAudioFocusChange);
            }

            #pragma warning disable 0618
            AudioManagerWrapper.RequestAudioFocus(listener, Stream.Music, AudioFocus.Gain);
            #pragma warning restore 0618
        }

        /** <inheritdoc cref="IAudioNotificationManager.RegisterMediaButtonReceiver" />*/
        public void RegisterMediaButtonReceiver() {
            RegisterMediaKey();
        }

        /** <inheritdoc cref="IAudioNotificationManager.ReleaseResources" />*/
        public void ReleaseResources() {
            // Deactivation runs before the actions are cleared; in the other order
            // deactivateMediaSession would already be null and the session would stay active.
            UnregisterMediaKey();
            activateMediaSession = null;
            deactivateMediaSession = null;

            if (listener != null) {
                AudioManagerWrapper.AbandonAudioFocus(listener);
                // The listener is a Java-backed object, so it is disposed after focus is
                // abandoned, and the next RegisterAudioFocus builds a new one.
                listener.Dispose();
                listener = null;
            }
        }

        /** <inheritdoc cref="IAudioNotificationManager.AudioFocusChanged" />*/
        public event EventHandler<AudioFocusChangedArgs> AudioFocusChanged {
            add {
                // Adding a handler that is already subscribed is ignored, so that handler is
                // called once per change.
                if (!audioFocusChanged.GetInvocationList().Contains(value)) {
                    audioFocusChanged += value;
                }
            }
            remove { audioFocusChanged -= value; }
        }
        

        /// <summary>
        /// Focus values outside these cases raise nothing; transient and permanent gains are all
        /// reported as Gain.
        /// </summary>
        private void OnAudioFocusChange(AudioFocus focusChange) {
            switch (focusChange) {
                case AudioFocus.LossTransientCanDuck:
                    audioFocusChanged(this, AUDIO_LOST_TRANSIENT_DUCK);
                    break;
                case AudioFocus.LossTransient:
                    audioFocusChanged(this, AUDIO_LOST_TRANSIENT);
                    break;
                case AudioFocus.Loss:
                    UnregisterMediaKey();
                    audioFocusChanged(this, AUDIO_LOST_EVENT);
                    break;
                case AudioFocus.Gain:
                case AudioFocus.GainTransient:
                case AudioFocus.GainTransientMayDuck:
                    RegisterMediaKey();
                    audioFocusChanged(this, AUDIO_GAIN_EVENT);
                    break;
            }
        }

        private void RegisterMediaKey() {
            // Does nothing before InitializeMediaButtonReceiver or after ReleaseResources, because
            // the action is then null.
            if (activateMediaSession != null && !isRegistered) {
                isRegistered = true;
                activateMediaSession();
            }
        }

        private void UnregisterMediaKey() {
            if (deactivateMediaSession != null && isRegistered) {
                isRegistered = false;
                deactivateMediaSession();
            }
        }


        /// <summary>
        /// Java-backed bridge handed to Android; it passes each focus change on to the callback
        /// given at construction.
        /// </summary>
        internal class FocusChangeListener : Java.Lang.Object, AudioManager.IOnAudioFocusChangeListener {
            private readonly Action<AudioFocus> callback;
            
            public FocusChangeListener(Action<AudioFocus> audioChangeCallback) {
                callback = audioChangeCallback;
            }
            
            public void OnAudioFocusChange(AudioFocus focusChange) {
                callback(focusChange);
            }
        }
    }
}
