/*
 * Exercises the audio player, the media player wrapper, audio focus handling and media buttons
 * using short silent WAV files written by Wav. Playback and preparing finish on other threads, so
 * each step waits with Host.WaitUntil before it checks. Focus changes are fed in through a
 * recording audio manager registered in ObjectFactory. Media button presses reach the static state
 * of PlayerCommands, because the platform makes a new receiver for each broadcast.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Views;
using Cyrodor.UI.Android.API.Factory;
using Cyrodor.UI.Android.API.Player;
using Cyrodor.UI.Android.Implementation.Player;
using Cyrodor.UI.Core.Players;
using Stingray.Utils.API;
using Xunit;

namespace Cyrodor.UI.Android.Tests
{
    public class AudioTests
    {
        [Fact]
        public void AudioPlayer_PlaysItsQueueToTheEnd()
        {
            // The factory must be set up before CreateAbstract can build the player.
            FactorySetup.Setup(Application.Context, Host.Threads);
            var player = ObjectFactory.CreateAbstract<IAudioPlayer>();
            var ended = new ConcurrentQueue<string>();
            player.Ended += (sender, e) => ended.Enqueue(e.SongId + (e.IsError ? ":error" : ":end"));
            // Source 0 plays first; the 200 ms source at index 1 moves up after it.
            player.SetSourceUri(0, Wav("first", 1200), "first", 0);
            player.SetSourceUri(1, Wav("last", 200), "last", 0);
            player.Play();

            // The position is reported every 500 ms while playing.
            Host.WaitUntil(() => player.Status == AudioPlayerStatus.Playing && player.CurrentTime >= TimeSpan.FromMilliseconds(400));
            // The next song moves up and plays; after the last one the player stops.
            Host.WaitUntil(() => player.Status == AudioPlayerStatus.Stopped);
            Assert.Equal(new[] { "first:end", "last:end" }, ended);
            // Stopping at the end of the queue resets the position to zero.
            Assert.Equal(TimeSpan.Zero, player.CurrentTime);

            // A clear runs after the source set before it, even while that one is still busy.
            var gate = new ManualResetEventSlim();
            var cleared = new AudioPlayerImpl(Application.Context, Host.Threads)
            {
                CreateMediaPlayerDelegate = () => { gate.Wait(); return PlayerFactory.CreateMediaPlayerWrapper(new MediaPlayer()); }
            };
            cleared.SetSourceUri(0, Wav("cleared", 300), "cleared", 0);
            cleared.ClearAllSources();
            Thread.Sleep(100);
            gate.Set();
            // After the clear no source is left, so the player stays in Loading instead of
            // playing.
            cleared.Play();
            Host.WaitUntil(() => cleared.Status == AudioPlayerStatus.Loading);
            Thread.Sleep(200);
            Assert.Equal(AudioPlayerStatus.Loading, cleared.Status);
        }

        [Fact]
        public void MediaPlayer_PausesResumesAndSeeks()
        {
            var states = new ConcurrentQueue<MediaPlayerState>();
            var player = new StingrayMediaPlayer { MediaPlayer = PlayerFactory.CreateMediaPlayerWrapper(new MediaPlayer()) };
            // The handler reads State at the time of each event, so the queue records the whole
            // sequence of states.
            player.StateChanged += (sender, e) => states.Enqueue(player.State);
            player.SetDataSource(Wav("song", 2000));
            player.PrepareAsync();
            Host.WaitUntil(() => player.State == MediaPlayerState.Prepared);
            // A local file is fully buffered once it is prepared.
            Assert.True(player.IsBufferingCompleted);

            player.Start();
            Host.WaitUntil(() => player.CurrentPosition >= TimeSpan.FromMilliseconds(100));
            player.Pause();
            var pausedAt = player.CurrentPosition;
            Thread.Sleep(50);
            // The position does not move while paused.
            Assert.Equal(pausedAt, player.CurrentPosition);
            Assert.False(player.IsPlaying);

            // The seek goes straight to the platform player, past the wrapper, so it adds no state
            // to the list below.
            player.MediaPlayer.MediaPlayer.SeekTo(1900);
            player.Start();
            // The file is 2000 ms long, so about 100 ms are left before playback completes.
            Assert.True(player.CurrentPosition >= TimeSpan.FromMilliseconds(1900));
            Host.WaitUntil(() => player.State == MediaPlayerState.PlaybackCompleted);
            player.Reset();
            // Reset clears the buffering flag that Prepared had set.
            Assert.False(player.IsBufferingCompleted);
            player.Release();
            Assert.Equal(new[]
            {
                MediaPlayerState.Initialized, MediaPlayerState.Preparing, MediaPlayerState.Prepared, MediaPlayerState.Started,
                MediaPlayerState.Paused, MediaPlayerState.Started, MediaPlayerState.PlaybackCompleted, MediaPlayerState.Idle, MediaPlayerState.End
            }, states);
        }

        [Fact]
        public void AudioFocusAndMediaButtons_DriveTheMediaSessionAndThePlayer()
        {
            // The wrapper is the seam that receives the platform's focus changes.
            PlayerFactory.CreateMediaPlayerWrapper(new MediaPlayer());
            var focus = new RecordingAudioManager();
            // The manager gets this recording wrapper from the factory, so its requests and
            // abandons can be checked.
            ObjectFactory.AddItem<IAudioManagerWrapper>(() => focus);
            var session = new List<string>();
            var changes = new List<AudioFocusType>();
            EventHandler<AudioFocusChangedArgs> onChange = (sender, e) => changes.Add(e.Focus);
            var manager = PlayerFactory.CreateAudioNotification(
                (AudioManager)Application.Context.GetSystemService(Context.AudioService), () => session.Add("on"), () => session.Add("off"));
            manager.AudioFocusChanged += onChange;
            // The handler is added twice, but each focus change is recorded once below, so a
            // duplicate subscription is ignored.
            manager.AudioFocusChanged += onChange;
            manager.RegisterAudioFocus();
            Assert.Equal(AudioFocus.Gain, focus.Requested);

            // Only a permanent loss ends the media session; a gain starts it again.
            focus.Listener.OnAudioFocusChange(AudioFocus.LossTransientCanDuck);
            focus.Listener.OnAudioFocusChange(AudioFocus.Loss);
            focus.Listener.OnAudioFocusChange(AudioFocus.GainTransient);
            focus.Listener.OnAudioFocusChange(AudioFocus.Gain);
            // A transient gain is reported as a plain Gain.
            Assert.Equal(new[] { AudioFocusType.LostTransientDuck, AudioFocusType.Lost, AudioFocusType.Gain, AudioFocusType.Gain }, changes);
            // The first "on" comes before the Loss, so it is not caused by any of these changes.
            // The two gains after the Loss start the session only once.
            Assert.Equal(new[] { "on", "off", "on" }, session);
            var listener = focus.Listener;
            manager.ReleaseResources();
            Assert.Equal(new[] { "on", "off", "on", "off" }, session);
            // Release ends the session and abandons focus with the listener that was used for the
            // request.
            Assert.Same(listener, focus.Abandoned);

            // A play/pause press toggles the player through the receiver's command.
            PlayerCommands.Player = new AudioPlayerImpl(Application.Context, Host.Threads);
            PlayerCommands.Player.SetSourceUri(0, Wav("button", 5000), "button", 0);
            var buttons = new MediaButtons();
            var context = Application.Context;
            // Non-button intents, key-up events and non-media keys are not handled.
            Assert.False(MediaButtonHandler.OnMediaButtonEvent(new Intent("other"), context, typeof(PlayerCommands)));
            Assert.False(MediaButtonHandler.OnMediaButtonEvent(Press(KeyEventActions.Up, Keycode.MediaPlayPause), context, typeof(PlayerCommands)));
            Assert.False(MediaButtonHandler.OnMediaButtonEvent(Press(KeyEventActions.Down, Keycode.Back), context, typeof(PlayerCommands)));
            // A key-down of play/pause becomes an ACTION_TOGGLE_PLAYBACK broadcast to
            // PlayerCommands.
            buttons.OnReceive(context, Press(KeyEventActions.Down, Keycode.MediaPlayPause));
            Host.WaitUntil(() => PlayerCommands.Player.Status == AudioPlayerStatus.Playing);
            buttons.OnReceive(context, Press(KeyEventActions.Down, Keycode.MediaPlayPause));
            Host.WaitUntil(() => PlayerCommands.Player.Status == AudioPlayerStatus.Stopped);
            Assert.Equal(new[] { PlayerConstants.ACTION_TOGGLE_PLAYBACK, PlayerConstants.ACTION_TOGGLE_PLAYBACK }, PlayerCommands.Received);
        }

        /// <summary>
        /// A silent 16-bit mono WAV file of the given length.
        /// </summary>
        internal static Uri Wav(string name, int milliseconds)
        {
            // The file goes in the activity's files folder, and the same name overwrites an
            // earlier file.
            var path = Path.Combine(Host.Activity.FilesDir.AbsolutePath, name + ".wav");
            const int rate = 8000;
            // 8000 samples a second at 2 bytes each is 16 bytes a millisecond; 1200 ms gives 19200
            // bytes. The product stays within int for lengths up to 134217 ms.
            var bytes = rate * 2 * milliseconds / 1000;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // A u8 literal is a span of bytes, so BinaryWriter writes the four raw bytes with
                // no length prefix, unlike a string.
                writer.Write("RIFF"u8);
                // 36 counts the rest of the header after this field: WAVE, the fmt chunk with its
                // id, size and 16 bytes, and the data id and its size.
                writer.Write(36 + bytes);
                writer.Write("WAVEfmt "u8);
                // PCM, one channel, 16 bits: 2 bytes a sample.
                foreach (var value in new[] { 16, 1 | 1 << 16, rate, rate * 2, 2 | 16 << 16 })
                    writer.Write(value);
                writer.Write("data"u8);
                writer.Write(bytes);
                // All-zero samples are silence.
                writer.Write(new byte[bytes]);
            }
            // The URI is built from an absolute path.
            return new Uri(path);
        }

        private static Intent Press(KeyEventActions action, Keycode key)
        {
            var intent = new Intent(Intent.ActionMediaButton);
            // The platform reads the key event of a media button intent under this extra name.
            intent.PutExtra("android.intent.extra.KEY_EVENT", new KeyEvent(action, key));
            return intent;
        }

        /// <summary>
        /// Records the last listener and hint passed in a focus request and the listener passed
        /// when focus is abandoned, and grants every request.
        /// </summary>
        private class RecordingAudioManager : IAudioManagerWrapper
        {
            public AudioManager AudioManager { get; set; }
            public AudioManager.IOnAudioFocusChangeListener Listener { get; private set; }
            public AudioManager.IOnAudioFocusChangeListener Abandoned { get; private set; }
            public AudioFocus Requested { get; private set; }

            public AudioFocusRequest AbandonAudioFocus(AudioManager.IOnAudioFocusChangeListener l)
            {
                Abandoned = l;
                return AudioFocusRequest.Granted;
            }

            public AudioFocusRequest RequestAudioFocus(AudioManager.IOnAudioFocusChangeListener l, global::Android.Media.Stream streamType, AudioFocus durationHint)
            {
                (Listener, Requested) = (l, durationHint);
                return AudioFocusRequest.Granted;
            }
        }

        private class MediaButtons : RemoteControlBroadcastReceiver
        {
            /// <summary>
            /// Sends the receiver's commands to PlayerCommands.
            /// </summary>
            protected override Type ServiceType => typeof(PlayerCommands);
        }

        /// <summary>
        /// The app's receiver of player commands, made by the platform for each broadcast.
        /// </summary>
        private class PlayerCommands : BroadcastReceiver
        {
            public static readonly List<string> Received = new List<string>();

            public static IAudioPlayer Player { get; set; }

            public override void OnReceive(Context context, Intent intent)
            {
                Received.Add(intent.Action);
                // A toggle plays only from Stopped; from any other status it stops.
                if (intent.Action == PlayerConstants.ACTION_TOGGLE_PLAYBACK && Player.Status == AudioPlayerStatus.Stopped)
                    Player.Play();
                else if (intent.Action == PlayerConstants.ACTION_TOGGLE_PLAYBACK)
                    Player.Stop();
            }
        }
    }
}
