/*
 * Wraps an IMediaPlayerWrapper and tracks a MediaPlayerState alongside it, so callers can read the
 * player's state and be notified when it changes. Most control methods set State first and then
 * call the wrapped player, while the player's Error, Prepared and Completion events move State to
 * the matching value. Swapping the MediaPlayer property moves the event subscriptions to the new
 * player and resets it to Idle. Release ends in the End state with no player attached, and
 * buffering-complete notifications are forwarded with this object as sender.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Media;
using Android.OS;
using Stingray.Logging.API;
using Cyrodor.UI.Android.API.Player;

namespace Cyrodor.UI.Android.Implementation.Player
{
    internal class StingrayMediaPlayer
    {
        /// <summary>
        /// Starts as a no-op delegate so it can be raised without a null check; subscribers are
        /// added on top of it.
        /// </summary>
        private EventHandler bufferingCompleted = (a, b) => { };
        private IMediaPlayerWrapper mediaPlayer;
        private MediaPlayerState state;
        private EventHandler stateChanged = (a, b) => { };

        /// <summary>
        /// Converts the player's millisecond position; for example, 1500 ms becomes a TimeSpan of
        /// 1.5 seconds.
        /// </summary>
        public TimeSpan CurrentPosition => TimeSpan.FromMilliseconds(MediaPlayer.CurrentPosition);

        public bool IsBufferingCompleted => MediaPlayer.IsBufferingCompleted;
        public bool IsPlaying => MediaPlayer.IsPlaying;

        public IMediaPlayerWrapper MediaPlayer
        {
            get { return mediaPlayer; }
            set
            {
                // Handlers come off the old player first, so its late events can no longer change
                // this object's State.
                if (mediaPlayer != null)
                {
                    mediaPlayer.Error -= OnError;
                    mediaPlayer.Prepared -= OnPrepared;
                    mediaPlayer.Completion -= OnCompletion;
                    mediaPlayer.BufferingCompleted -= OnForwardBufferingCompleted;
                }
                mediaPlayer = value;
                // Setting null only detaches the old player; Reset runs only for a real player and
                // puts State back to Idle.
                if (mediaPlayer != null)
                {
                    mediaPlayer.Error += OnError;
                    mediaPlayer.Prepared += OnPrepared;
                    mediaPlayer.Completion += OnCompletion;
                    mediaPlayer.BufferingCompleted += OnForwardBufferingCompleted;

                    // Ensure that if we move to a new media player that we reset everything.
                    Reset();
                }
            }
        }

        public MediaPlayerState State
        {
            get { return state; }
            protected set
            {
                // Assigning the current value again is ignored, so StateChanged fires only on an
                // actual change.
                if (value == state) return;
                state = value;
                stateChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler BufferingCompleted
        {
            add
            {
                // Adding a handler already in the invocation list is ignored, so a handler
                // subscribed twice still runs only once per event.
                if (!bufferingCompleted.GetInvocationList().Contains(value))
                {
                    bufferingCompleted += value;
                }
            }
            remove { bufferingCompleted -= value; }
        }

        public event EventHandler StateChanged
        {
            add
            {
                if (!stateChanged.GetInvocationList().Contains(value))
                {
                    stateChanged += value;
                }
            }
            remove { stateChanged -= value; }
        }

        public void Pause()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "Pause: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            // State changes before the wrapped call, so StateChanged listeners see the new state
            // while the underlying player has not yet acted.
            State = MediaPlayerState.Paused;
            MediaPlayer.Pause();
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void PrepareAsync()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "PrepareAsync: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            State = MediaPlayerState.Preparing;
            // The player prepares in the background; State stays Preparing until OnPrepared or
            // OnError moves it on.
            MediaPlayer.PrepareAsync();
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void Release()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "Release: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            // Release is called on the player before it is detached, because the setter drops both
            // the reference and its event handlers.
            MediaPlayer.Release();
            MediaPlayer = null;
            State = MediaPlayerState.End;
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void Reset()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "Reset: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            State = MediaPlayerState.Idle;
            MediaPlayer.Reset();
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void SetAlarmMode(bool enabled)
        {
            // Alarm mode routes playback through the alarm stream; otherwise it goes through the
            // music stream.
            MediaPlayer.SetStreamType(enabled ? Stream.Alarm : Stream.Music);
        }

        public void SetDataSource(Uri uri)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "SetDataSource: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            State = MediaPlayerState.Initialized;
            // Passes the URI text exactly as it was given when the Uri was built, not a normalised
            // form.
            MediaPlayer.SetDataSource(uri.OriginalString);
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "SetVolume: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            MediaPlayer.SetVolume(leftVolume, rightVolume);
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void SetWakeMode(Context context, WakeLockFlags mode)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "SetWakeMode: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            MediaPlayer.SetWakeMode(context, mode);
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void Start()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "Start: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            State = MediaPlayerState.Started;
            MediaPlayer.Start();
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        public void Stop()
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug(() => "Stop: " + GetHashCode(), "stingray_player");
            Logs.Debug(() => "entry state is " + State, "stingray_player");
            State = MediaPlayerState.Stopped;
            MediaPlayer.Stop();
            Logs.Debug(() => "Exit state is " + State, "stingray_player");
        }

        private void OnCompletion(object sender, EventArgs args)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug("OnCompletion: " + GetHashCode(), "stingray_player");
            Logs.Debug("entry state is " + State, "stingray_player");
            // Set by the player's own event, not by any method here, so it marks that playback
            // reached its end by itself.
            State = MediaPlayerState.PlaybackCompleted;
            Logs.Debug("Exit state is " + State, "stingray_player");
        }

        private void OnError(object sender, EventArgs args)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug("entry state is " + State, "stingray_player");
            State = MediaPlayerState.Error;
            Logs.Debug("Exit state is " + State, "stingray_player");
        }

        private void OnForwardBufferingCompleted(object sender, System.EventArgs e)
        {
            // Re-raises with this object as sender, so subscribers never see the wrapped player.
            bufferingCompleted(this, e);
        }

        private void OnPrepared(object sender, EventArgs args)
        {
            Logs.Debug("", "stingray_player");
            Logs.Debug("OnPrepared: " + GetHashCode(), "stingray_player");
            Logs.Debug("entry state is " + State, "stingray_player");
            State = MediaPlayerState.Prepared;
            Logs.Debug("Exit state is " + State, "stingray_player");
        }
    }
}
