/*
 * Wraps one Android MediaPlayer behind IMediaPlayerWrapper, mostly by passing calls straight
 * through, and adds a buffering-complete flag with its own event. The flag is fed from the
 * player's BufferingUpdate percentages and cleared by Reset, so the event can fire again for the
 * next source on the same player. MediaPlayer must be assigned before any other member is used,
 * including subscribing to Completion, Error or Prepared, which attach directly to the underlying
 * player.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Media;
using Android.OS;
using Cyrodor.UI.Android.API.Player;
using Stream = Android.Media.Stream;

namespace Cyrodor.UI.Android.Implementation.Player {
    internal class MediaPlayerWrapperImpl : IMediaPlayerWrapper {
        /// <summary>
        /// Starts as an empty delegate so it can be raised without a null check.
        /// </summary>
        private EventHandler bufferingCompleted = delegate { };
        private bool isBufferingCompleted;
        private MediaPlayer mediaPlayer;


        /** <inheritdoc cref="IMediaPlayerWrapper.CurrentPosition" />*/
        public int CurrentPosition {
            // The Android player reports this position in milliseconds.
            get { return MediaPlayer.CurrentPosition; }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.IsPlaying" />*/
        public bool IsPlaying {
            get { return MediaPlayer.IsPlaying; }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.IsBufferingCompleted" />*/
        public bool IsBufferingCompleted {
            get { return isBufferingCompleted; }
            set {
                // The event fires only on a false-to-true change. Percents 40 then 100 raise it
                // once, a further 100 raises nothing, and a drop below 100 clears the flag
                // silently.
                if (isBufferingCompleted != value) {
                    isBufferingCompleted = value;
                    if (isBufferingCompleted) {
                        bufferingCompleted(this, new EventArgs());
                    }
                }
            }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.MediaPlayer" />*/
        public MediaPlayer MediaPlayer {
            get { return mediaPlayer; }
            set {
                mediaPlayer = value;
                // Any report of 100 percent or more marks buffering as complete; anything lower
                // clears it.
                mediaPlayer.BufferingUpdate += (sender, args) => {
                    IsBufferingCompleted = (args.Percent >= 100);
                };
                mediaPlayer.VideoSizeChanged += (sender, args) => {};
            }
        }


        /** <inheritdoc cref="IMediaPlayerWrapper.Pause" />*/
        public void Pause() {
            MediaPlayer.Pause();
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.PrepareAsync" />*/
        public void PrepareAsync() {
            MediaPlayer.PrepareAsync();
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Release" />*/
        public void Release() {
            MediaPlayer.Release();
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Reset" />*/
        public void Reset() {
            MediaPlayer.Reset();
            // Cleared after the reset so the next source starts unbuffered and can raise
            // BufferingCompleted again.
            IsBufferingCompleted = false;
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.SetDataSource" />*/
        public void SetDataSource(string uri) {
            MediaPlayer.SetDataSource(uri);
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.SetStreamType" />*/
        public void SetStreamType(Stream streamType) {
            MediaPlayer.SetAudioStreamType(streamType);
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.SetVolume" />*/
        public void SetVolume(float leftVolume, float rightVolume) {
            MediaPlayer.SetVolume(leftVolume, rightVolume);
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.SetWakeMode" />*/
        public void SetWakeMode(Context context, WakeLockFlags mode) {
            MediaPlayer.SetWakeMode(context, mode);
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Start" />*/
        public void Start() {
            MediaPlayer.Start();
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Stop" />*/
        public void Stop() {
            MediaPlayer.Stop();
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.BufferingCompleted" />*/
        public event EventHandler BufferingCompleted {
            add {
                // A handler that is already subscribed is not added again.
                if (!bufferingCompleted.GetInvocationList().Contains(value)) {
                    bufferingCompleted += value;
                }
            }
            remove { bufferingCompleted -= value; }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Completion" />*/
        public event EventHandler Completion {
            // These subscriptions live on the underlying MediaPlayer, so they follow that object
            // rather than this wrapper.
            add { MediaPlayer.Completion += value; }
            remove { MediaPlayer.Completion -= value; }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Error" />*/
        public event EventHandler<MediaPlayer.ErrorEventArgs> Error {
            add { MediaPlayer.Error += value; }
            remove { MediaPlayer.Error -= value; }
        }

        /** <inheritdoc cref="IMediaPlayerWrapper.Prepared" />*/
        public event EventHandler Prepared {
            add { MediaPlayer.Prepared += value; }
            remove { MediaPlayer.Prepared -= value; }
        }
    }
}
