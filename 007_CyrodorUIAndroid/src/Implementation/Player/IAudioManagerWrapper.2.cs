using Android.Content;
using Android.Media;
using Android.OS;
using Cyrodor.UI.Android.API.Player;
using static Android.Media.AudioManager;

namespace Cyrodor.UI.Android.Implementation.Player
{
    /// <summary>
    /// Wraps AudioManager focus requests behind an interface.
    /// </summary>
    internal interface IAudioManagerWrapper
    {
        AudioManager AudioManager { get; set; }

        AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener l);

        AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint);
    }
}
