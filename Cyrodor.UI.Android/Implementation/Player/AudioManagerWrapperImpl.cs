/*
 * Forwards audio focus requests and releases to the Android AudioManager held in its property, so
 * callers work against IAudioManagerWrapper instead.
 */
using Android.Media;

namespace Cyrodor.UI.Android.Implementation.Player {
    internal class AudioManagerWrapperImpl : IAudioManagerWrapper {
        /** <inheritdoc cref="IAudioManagerWrapper.AudioManager" />*/
        public AudioManager AudioManager { get; set; }


        /** <inheritdoc cref="IAudioManagerWrapper.AbandonAudioFocus" />*/
        public AudioFocusRequest AbandonAudioFocus(AudioManager.IOnAudioFocusChangeListener listener) {
            // AudioManager must be assigned before either method is called; the Android result is
            // returned unchanged.
            return AudioManager.AbandonAudioFocus(listener);
        }

        /** <inheritdoc cref="IAudioManagerWrapper.RequestAudioFocus" />*/
        public AudioFocusRequest RequestAudioFocus(AudioManager.IOnAudioFocusChangeListener listener, 
                    global::Android.Media.Stream streamType, AudioFocus durationHint) {
            return AudioManager.RequestAudioFocus(listener, streamType, durationHint);
        }
    }
}
