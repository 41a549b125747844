/*
 * Puts an Android MediaPlayer behind an interface mirroring its calls (data source, async prepare,
 * start, pause, stop, reset, release, volume, stream type, wake mode), plus position, playing and
 * buffering state, and events for preparation, completion, errors and buffering completion; the
 * underlying player is settable.
 */
using System;
using Android.Content;
using Android.Media;
using MediaPlayer = Android.Media.MediaPlayer;

namespace Cyrodor.UI.Android.API.Player
{
    public interface IMediaPlayerWrapper
    {
        MediaPlayer MediaPlayer { get; set; }
        
        bool IsBufferingCompleted { get; }

        bool IsPlaying { get; }

        int CurrentPosition { get; }

        void Pause();

        void PrepareAsync();

        void Release();

        void Reset();

        void SetDataSource(string uri);

        void SetStreamType(global::Android.Media.Stream streamType);

        void SetVolume(float leftVolume, float rightVolume);

        void SetWakeMode(Context context, global::Android.OS.WakeLockFlags mode);

        void Start();

        void Stop();

        event EventHandler BufferingCompleted;

        event EventHandler Completion;

        event EventHandler<MediaPlayer.ErrorEventArgs> Error;

        event EventHandler Prepared;
    }
}
