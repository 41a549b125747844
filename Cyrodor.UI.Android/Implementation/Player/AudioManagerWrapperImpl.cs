using Android.Media;

namespace Cyrodor.UI.Android.Implementation.Player {
    /// <summary>
    /// Forwards to the platform AudioManager, which must be assigned before either call is made.
    /// </summary>
    internal class AudioManagerWrapperImpl : IAudioManagerWrapper {
        /** <inheritdoc cref="IAudioManagerWrapper.AudioManager" />*/
        public AudioManager AudioManager { get; set; }


        /** <inheritdoc cref="IAudioManagerWrapper.AbandonAudioFocus" />*/
        public AudioFocusRequest AbandonAudioFocus(AudioManager.IOnAudioFocusChangeListener l) {
            return AudioManager.AbandonAudioFocus(l);
        }

        /** <inheritdoc cref="IAudioManagerWrapper.RequestAudioFocus" />*/
        public AudioFocusRequest RequestAudioFocus(AudioManager.IOnAudioFocusChangeListener l, 
                    global::Android.Media.Stream streamType, AudioFocus durationHint) {
            return AudioManager.RequestAudioFocus(l, streamType, durationHint);
        }
    }
}
