// Stand-in for the Android platform (not Mono.Android): a media player that plays WAV files by the clock, and audio focus.
using System;
using System.IO;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3,
        Alarm = 4
    }

    public enum AudioFocus
    {
        Gain = 1,
        GainTransient = 2,
        GainTransientMayDuck = 3,
        Loss = -1,
        LossTransient = -2,
        LossTransientCanDuck = -3
    }

    public enum AudioFocusRequest
    {
        Failed = 0,
        Granted = 1
    }

    public enum MediaError
    {
        Unknown = 1,
        ServerDied = 100
    }

    /// <summary>
    /// Audio focus is always granted.
    /// </summary>
    public class AudioManager : Java.Lang.Object
    {
        internal AudioManager()
        {
        }

        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint)
        {
            return AudioFocusRequest.Granted;
        }

        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener l)
        {
            return AudioFocusRequest.Granted;
        }

        public interface IOnAudioFocusChangeListener : IJavaObject
        {
            void OnAudioFocusChange(AudioFocus focusChange);
        }
    }

    /// <summary>
    /// Plays a WAV resource or file by the clock: no sound, but the duration comes from the WAV
    /// header (data size / byte rate), CurrentPosition advances with real time while started, and
    /// Completion is raised at the end. Events are raised on the looper of the creating thread
    /// (the main looper otherwise).
    /// </summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private enum State
        {
            Idle,
            Initialized,
            Preparing,
            Prepared,
            Started,
            Paused,
            Stopped,
            PlaybackCompleted,
            End,
            Error
        }

        private readonly Handler handler = new Handler(Looper.MyLooper() ?? Looper.MainLooper);
        private readonly Action completion;
        private State state = State.Idle;
        private string path;
        private int duration;
        private int position;
        private long startedAt;

        public MediaPlayer()
        {
            completion = OnCompletion;
        }

        public event EventHandler Prepared;

        public event EventHandler Completion;

        public event EventHandler<ErrorEventArgs> Error;

        public event EventHandler<BufferingUpdateEventArgs> BufferingUpdate;

        public event EventHandler<VideoSizeChangedEventArgs> VideoSizeChanged;

        /// <summary>
        /// A prepared player for a raw resource; null when it cannot be read.
        /// </summary>
        public static MediaPlayer Create(Context context, int resid)
        {
            return Create(Content.Res.ResourceTable.GetFile("Raw", resid));
        }

        public static MediaPlayer Create(Context context, Net.Uri uri)
        {
            return Create(uri.Path);
        }

        private static MediaPlayer Create(string path)
        {
            var player = new MediaPlayer();
            player.SetDataSource(path);
            var duration = ReadDuration(path);
            if (duration < 0)
                return null;
            player.duration = duration;
            player.state = State.Prepared;
            return player;
        }

        public int Duration
        {
            get { return state == State.Idle || state == State.Initialized || state == State.Error ? -1 : duration; }
        }

        public int CurrentPosition
        {
            get { return state == State.Started ? (int)Math.Min(duration, position + SystemClock.UptimeMillis() - startedAt) : position; }
        }

        public bool IsPlaying
        {
            get { return state == State.Started; }
        }

        public void SetDataSource(string path)
        {
            Check(State.Idle);
            this.path = path.StartsWith("file://", StringComparison.Ordinal) ? new Uri(path).LocalPath : path;
            state = State.Initialized;
        }

        /// <summary>
        /// Reads the file, then raises BufferingUpdate (100 %) and Prepared, or Error when the
        /// file is missing or not a WAV file.
        /// </summary>
        public void PrepareAsync()
        {
            Check(State.Initialized, State.Stopped);
            state = State.Preparing;
            handler.Post(() =>
            {
                if (state != State.Preparing)
                    return;
                var read = ReadDuration(path);
                if (read < 0)
                {
                    RaiseError(read);
                    return;
                }
                duration = read;
                state = State.Prepared;
                BufferingUpdate?.Invoke(this, new BufferingUpdateEventArgs(100));
                Prepared?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Start()
        {
            Check(State.Prepared, State.Started, State.Paused, State.PlaybackCompleted);
            if (state == State.Started)
                return;
            if (state == State.PlaybackCompleted)
                position = 0;
            state = State.Started;
            startedAt = SystemClock.UptimeMillis();
            handler.RemoveCallbacks(completion);
            handler.PostDelayed(completion, duration - position);
        }

        public void Pause()
        {
            Check(State.Started, State.Paused, State.PlaybackCompleted);
            if (state != State.Started)
                return;
            position = CurrentPosition;
            state = State.Paused;
            handler.RemoveCallbacks(completion);
        }

        public void Stop()
        {
            Check(State.Prepared, State.Started, State.Paused, State.Stopped, State.PlaybackCompleted);
            handler.RemoveCallbacks(completion);
            position = 0;
            state = State.Stopped;
        }

        public void SeekTo(int msec)
        {
            Check(State.Prepared, State.Started, State.Paused, State.PlaybackCompleted);
            position = Math.Max(0, Math.Min(duration, msec));
            if (state == State.Started)
            {
                startedAt = SystemClock.UptimeMillis();
                handler.RemoveCallbacks(completion);
                handler.PostDelayed(completion, duration - position);
            }
        }

        public void Reset()
        {
            handler.RemoveCallbacks(completion);
            position = 0;
            duration = 0;
            path = null;
            state = State.Idle;
        }

        public void Release()
        {
            handler.RemoveCallbacks(completion);
            state = State.End;
        }

        public void SetAudioStreamType(Stream streamtype)
        {
        }

        /// <summary>
        /// Does nothing here, since no sound is produced; on Android this sets the channel volumes.
        /// </summary>
        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        /// <summary>
        /// No wake lock is taken here, whereas Android holds one during playback once a wake mode
        /// is set.
        /// </summary>
        public void SetWakeMode(Context context, WakeLockFlags mode)
        {
        }

        private void OnCompletion()
        {
            if (state != State.Started)
                return;
            position = duration;
            state = State.PlaybackCompleted;
            Completion?.Invoke(this, EventArgs.Empty);
        }

        private void Check(params State[] allowed)
        {
            // A call in a state that is not allowed gives InvalidOperationException here; Android
            // throws IllegalStateException or, for some calls, moves the player to its Error state
            // instead.
            if (Array.IndexOf(allowed, state) < 0)
                throw new InvalidOperationException("MediaPlayer called in state " + state);
        }

        /// <summary>
        /// An error with no Error handler, or one a handler marks not handled (Handled starts
        /// true, as in Xamarin's event), is followed by Completion, as on Android.
        /// </summary>
        private void RaiseError(int extra)
        {
            state = State.Error;
            var handlers = Error;
            var args = new ErrorEventArgs(MediaError.Unknown, extra);
            handlers?.Invoke(this, args);
            if (handlers == null || !args.Handled)
                Completion?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The duration of a WAV file in milliseconds; -1004 (io error) when it cannot be read,
        /// -1010 (unsupported) when it is not a WAV file.
        /// </summary>
        private static int ReadDuration(string path)
        {
            // Only WAV is measured here. MP3, Ogg and the other formats Android plays give -1010
            // (unsupported), so Create returns null and PrepareAsync raises Error for them.
            if (path == null || !File.Exists(path))
                return -1004;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (reader.BaseStream.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    return -1010;
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    return -1010;
                long byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    long size = reader.ReadUInt32();
                    if (chunk == "fmt ")
                    {
                        reader.ReadBytes(8);
                        byteRate = reader.ReadUInt32();
                        reader.BaseStream.Seek(size - 12 + (size & 1), SeekOrigin.Current);
                    }
                    else if (chunk == "data")
                    {
                        size = Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position);
                        return byteRate > 0 ? (int)(size * 1000 / byteRate) : -1010;
                    }
                    else
                    {
                        reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                    }
                }
                return -1010;
            }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(MediaError what, int extra)
            {
                What = what;
                Extra = extra;
            }

            public MediaError What { get; }

            public int Extra { get; }

            public bool Handled { get; set; } = true;
        }

        public class BufferingUpdateEventArgs : EventArgs
        {
            public BufferingUpdateEventArgs(int percent)
            {
                Percent = percent;
            }

            public int Percent { get; }
        }

        public class VideoSizeChangedEventArgs : EventArgs
        {
            public VideoSizeChangedEventArgs(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }
}
