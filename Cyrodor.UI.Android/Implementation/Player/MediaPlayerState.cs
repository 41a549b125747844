/*
 * Names the Android MediaPlayer lifecycle states, from Idle through End, including
 * PlaybackCompleted and Error.
 */
namespace Cyrodor.UI.Android.Implementation.Player
{
    internal enum MediaPlayerState
    {
        Idle,
        Initialized,
        Preparing,
        Prepared,
        Started,
        Stopped,
        Paused,
        PlaybackCompleted,
        Error,
        End
    }
}
