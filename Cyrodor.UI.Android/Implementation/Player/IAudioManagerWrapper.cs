using Android.Media;

namespace Cyrodor.UI.Android.Implementation.Player {
    /** <summary>A wrapper of the android AudioManager class: its focus requests behind an interface.</summary> */
    internal interface IAudioManagerWrapper {
        /** <summary>The android AudioManager.</summary> */
        AudioManager AudioManager { get; set; }

        
        /** <summary>Abandon audio focus.</summary> */
        AudioFocusRequest AbandonAudioFocus(AudioManager.IOnAudioFocusChangeListener listener);

        /** <summary>Request audio focus.</summary> */
        AudioFocusRequest RequestAudioFocus(AudioManager.IOnAudioFocusChangeListener listener, 
                    global::Android.Media.Stream streamType, AudioFocus durationHint);
    }
}
