/*
 * Plays a sequence of audio sources on pooled Android media players: slot 0 of idList is the track
 * being played, and later slots are preloaded ahead of time. Public calls only queue work on
 * taskHelper, and player state events are queued the same way, so changes to idList, mediaPlayers
 * and the pools are made only inside queued actions. While Play is in effect, state changes of the
 * slot-0 player drive Status, start playback once the player is prepared, and raise Ended on
 * completion or error. While Status is Playing or Loading, a repeating 500 ms callback on
 * WorkerThreadQueue refreshes CurrentTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Media;
using Stingray.Logging.API;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Android.API.Player;
using Cyrodor.UI.Core.Players;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.Implementation.Player {
    /** <inheritdoc cref="IAudioPlayer" />*/
    internal class AudioPlayerImpl : NotifyProperty, IAudioPlayer {
        /** <summary>The interval between consecutive position update events.</summary> */
        public const long UPDATE_INTERVAL_MILLIS = 500L;
        /** <summary>The number of unused media player to keep alive.</summary> */
        private const int MAX_UNUSED_PLAYER = 3;
        /// <summary>
        /// Maps slot positions to source ids, with slot 0 as the current track. Entries may be
        /// null, and the same id may sit in several slots while sharing one player in mediaPlayers.
        /// </summary>
        private readonly IList<string> idList = ObjectFactory.Create<List<string>>();
        private readonly IDictionary<string, StingrayMediaPlayer> mediaPlayers = ObjectFactory.Create<Dictionary<string, StingrayMediaPlayer>>();
        private readonly TaskHelper taskHelper = ObjectFactory.Create<TaskHelper>();
        /// <summary>
        /// Reset players ready for a new source, capped at MAX_UNUSED_PLAYER; pooled players keep
        /// their event subscriptions.
        /// </summary>
        private readonly Queue<StingrayMediaPlayer> unusedMediaPlayers = ObjectFactory.Create<Queue<StingrayMediaPlayer>>();
        /// <summary>
        /// Players removed from a slot while still Preparing; they stay here until their Prepared
        /// or Error event, and are then pooled or released.
        /// </summary>
        private readonly IList<StingrayMediaPlayer> waitingBenchMediaPlayers = ObjectFactory.Create<List<StingrayMediaPlayer>>();
        private global::Android.Content.Context applicationContext;
        private Func<IMediaPlayerWrapper> createMediaPlayerDelegate;
        private EventHandler<EndedEventArgs> ended = delegate {};
        private TimeSpan currentTime;
        /// <summary>
        /// What the caller last asked for (Play or Stop), as opposed to Status, which reports what
        /// the player is actually doing.
        /// </summary>
        private InternalStatus internalStatus;
        private AudioPlayerStatus status;
        private bool timerIsRunning;
        private float volume = 1;


        public bool SupportSeek {
            get { return false; }
        }

        /** <inheritdoc cref="IAudioPlayer.CurrentTime" />*/
        public TimeSpan CurrentTime {
            get { return currentTime; }
            private set {
                if (value != currentTime) {
                    currentTime = value;
                    NotifyPropertyChanged("CurrentTime");
                }
            }
        }

        /** <inheritdoc cref="IAudioPlayer.Status" />*/
        public AudioPlayerStatus Status {
            get { return status; }
            private set {
                if (value != status) {
                    status = value;
                    UpdateTimer();
                    NotifyPropertyChanged("Status");
                }
            }
        }

        /** <inheritdoc cref="IAudioPlayer.Volume" />*/
        public float Volume {
            get { return volume; }
            set {
                // Only a real change queues an update; StartMediaPlayer also applies the new value
                // to any player started later.
                if (volume.CompareTo(value) != 0) {
                    volume = value;
                    taskHelper.QueueAction(UpdatePlayerVolume);
                }
            }
        }

        /** <inheritdoc cref="IAudioPlayer.WorkerThreadQueue" />*/
        public IWorkerThreadQueue WorkerThreadQueue { get; set; }


        /** <summary>Default class constructor.</summary> 
            <param name="applicationContext">The Android application context.</param> 
            <param name="threads">The Threads.</param> 
            */
        public AudioPlayerImpl(Context applicationContext, IThreads threads) {
            this.applicationContext = applicationContext;
            WorkerThreadQueue = threads.Worker;

            taskHelper.ExceptionValidationFunction = Cyrodor.UI.Android.API.Utils.TaskValidation.CheckIfTaskFaulted;
            createMediaPlayerDelegate = DefaultCreateMediaPlayerDelegate;
            status = AudioPlayerStatus.Stopped;
            currentTime = TimeSpan.Zero;
            internalStatus = InternalStatus.Stopped;
        }

        internal Func<IMediaPlayerWrapper> CreateMediaPlayerDelegate {
            get { return createMediaPlayerDelegate; }
            set {
                // The factory can be replaced only while it still holds
                // DefaultCreateMediaPlayerDelegate, so a second assignment throws. Only players
                // created afterwards use the new factory.
                if (createMediaPlayerDelegate != DefaultCreateMediaPlayerDelegate) {
                    throw new InvalidOperationException("AudioPlayerImpl.CreateMediaPlayerDelegate.set: Delegate setted more than once");
                }
                createMediaPlayerDelegate = value;
            }
        }

        /** <inheritdoc cref="IAudioPlayer.AlarmModeEnabled" />*/
        public bool AlarmModeEnabled { get; set; }

        /** <inheritdoc cref="IAudioPlayer.ClearAllSources" />*/
        public void ClearAllSources() {
            taskHelper.QueueAction(InternalClearAllSources);
        }

        /** <inheritdoc cref="IAudioPlayer.Play" />*/
        public void Play() {
            taskHelper.QueueAction(InternalPlay);
        }

        /** <inheritdoc cref="IAudioPlayer.Release" />*/
        public void Release() {
            Stop();
        }

        /** <inheritdoc cref="IAudioPlayer.SetSourceUri" />*/
        public void SetSourceUri(int position, Uri uri, string id, int offsetInMs) {
            taskHelper.QueueAction(() => {
                    InternalSetSourceUri(position, uri, id);
                }
            );
        }

        /** <inheritdoc cref="IAudioPlayer.Stop" />*/
        public void Stop() {
            // Status changes to Stopped right away on the calling thread; the player itself is
            // stopped later on the queue.
            if (Status != AudioPlayerStatus.Stopped) {
                Status = AudioPlayerStatus.Stopped;
                // Going through the Status setter has already cancelled the position timer and
                // reset CurrentTime to zero before the queued stop runs.
                taskHelper.QueueAction(InternalStop);
            }
        }

        /** <inheritdoc cref="IAudioPlayer.SwitchListeningMode" />*/
        public void SwitchListeningMode(ListeningMode listeningMode) {
            // Not Implemented
        }

        /** <inheritdoc cref="IAudioPlayer.Ended" />*/
        public event EventHandler<EndedEventArgs> Ended {
            add {
                // A handler already in the invocation list is not added a second time.
                if (!ended.GetInvocationList().Contains(value)) {
                    ended += value;
                }
            }
            remove { ended -= value; }
        }


        private static IMediaPlayerWrapper DefaultCreateMediaPlayerDelegate() {
            return PlayerFactory.CreateMediaPlayerWrapper(new MediaPlayer());
        }

        private void CancelTimer() {
            // Cancels the pending OnTimerElapsed post; because that callback re-posts itself, this
            // is what ends the repeating updates.
            WorkerThreadQueue.Cancel(OnTimerElapsed);
            timerIsRunning = false;
        }

        /// <summary>
        /// Prepares at most one player per call, and only while Play is in effect. It walks the
        /// slots in order: players whose buffering is complete are skipped, the first one still
        /// Initialized or Stopped gets PrepareAsync, and any other unfinished player not in Error
        /// ends the walk. For example, with slot 0 fully buffered and slot 1 Initialized, slot 1
        /// starts preparing. If slot 1 were still Preparing, nothing happens until its buffering or
        /// state event queues another check.
        /// </summary>
        private void CheckForPreloading() {
            if (internalStatus == InternalStatus.Playing) {
                foreach (string id in idList) {
                    StingrayMediaPlayer mediaPlayer;
                    if (id != null && mediaPlayers.TryGetValue(id, out mediaPlayer) && !mediaPlayer.IsBufferingCompleted) {
                        if (MediaPlayerState.Initialized == mediaPlayer.State || MediaPlayerState.Stopped == mediaPlayer.State) {
                            mediaPlayer.PrepareAsync();
                            break;
                        }
                        if (MediaPlayerState.Error != mediaPlayer.State) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True once the slot's player is Preparing, Prepared or Started; an empty slot or any
        /// other state gives false.
        /// </summary>
        private bool DownloadStarted(int position) {
            bool downloadStarted = false;
            StingrayMediaPlayer player = GetMediaPlayer(position);
            if (player != null) {
                if (player.State == MediaPlayerState.Preparing ||
                    player.State == MediaPlayerState.Prepared ||
                    player.State == MediaPlayerState.Started) {
                    downloadStarted = true;
                }
            }
            return downloadStarted;
        }

        private StingrayMediaPlayer GetMediaPlayer(int position) {
            StingrayMediaPlayer mediaPlayer = null;
            // ElementAtOrDefault gives null for a position past the end of idList, so out-of-range
            // slots read as empty.
            string id = idList.ElementAtOrDefault(position);
            if (id != null) {
                mediaPlayers.TryGetValue(id, out mediaPlayer);
            }
            return mediaPlayer;
        }

        private void InternalClearAllSources() {
            // Slots 0 to 2 end up null and idList is padded to at least three entries; any later
            // slots are left as they are.
            InternalSetSourceUri(0, null, null);
            InternalSetSourceUri(1, null, null);
            InternalSetSourceUri(2, null, null);
        }

        private void InternalPlay() {
            internalStatus = InternalStatus.Playing;
            UpdatePlayer();
        }

        private void InternalSetSourceUri(int position, Uri uri, string id) {
            string oldId = idList.ElementAtOrDefault(position);
            // Setting the same id again at a slot whose player has already started preparing keeps
            // that player instead of restarting the download.
            if (uri != null && oldId == id && DownloadStarted(position)) {
                return;
            }

            StingrayMediaPlayer mediaPlayer = GetMediaPlayer(position);
            if (mediaPlayer != null) {
                // The old player is given up only if no other slot uses the same id; otherwise it
                // stays in mediaPlayers for the remaining slot.
                int usage = idList.Count(u => u == oldId);
                if (usage == 1) {
                    mediaPlayers.Remove(oldId);
                    idList[position] = null;
                    // A Preparing player is benched until its prepare finishes, a player in Error
                    // is released, and any other player is reset for reuse.
                    var state = mediaPlayer.State;
                    switch (state) {
                        case MediaPlayerState.Preparing:
                            waitingBenchMediaPlayers.Add(mediaPlayer);
                            break;
                        case MediaPlayerState.Error:
                            ReleaseMediaPlayer(mediaPlayer);
                            break;
                        default:
                            QueueMediaPlayerForReuse(mediaPlayer);
                            break;
                    }
                }
            }

            // A new player is needed only when no slot already maps this id; otherwise the slot
            // shares the existing player.
            if (uri != null && !mediaPlayers.TryGetValue(id, out mediaPlayer)) {
                if (0 < unusedMediaPlayers.Count) {
                    // Pooled players were reset and still carry the OnStateChanged and
                    // OnBufferingCompleted subscriptions, so only a freshly created player
                    // subscribes here.
                    mediaPlayer = unusedMediaPlayers.Dequeue();
                }
                else {
                    mediaPlayer = ObjectFactory.Create<StingrayMediaPlayer>();
                    mediaPlayer.MediaPlayer = CreateMediaPlayerDelegate();
                    mediaPlayer.StateChanged += OnStateChanged;
                    mediaPlayer.BufferingCompleted += OnBufferingCompleted;
                }
                mediaPlayer.SetDataSource(uri);
                mediaPlayer.SetWakeMode(applicationContext, global::Android.OS.WakeLockFlags.Partial);
                mediaPlayer.SetAlarmMode(AlarmModeEnabled);
                mediaPlayers.Add(id, mediaPlayer);
            }

            // Pads with null so the slot exists. For example, setting position 2 on an empty list
            // adds three entries and then fills index 2.
            while (idList.Count <= position) {
                idList.Add(null);
            }
            idList[position] = id;

            // Taken before CheckForPreloading so that a new slot-0 source set while playing is
            // pushed to start right away.
            bool forcePlaying = 0 == position && internalStatus == InternalStatus.Playing;
            CheckForPreloading();
            if (forcePlaying) {
                UpdatePlayer();
            }
        }

        private void InternalStop() {
            internalStatus = InternalStatus.Stopped;
            // Only the slot-0 player is stopped, and only from Paused, PlaybackCompleted, Prepared
            // or Started; preloaded players and the slot assignments are left untouched.
            StingrayMediaPlayer mediaPlayer = GetMediaPlayer(0);
            if (mediaPlayer != null) {
                var state = mediaPlayer.State;
                if (MediaPlayerState.Paused == state || MediaPlayerState.PlaybackCompleted == state || MediaPlayerState.Prepared == state || MediaPlayerState.Started == state) {
                    mediaPlayer.Stop();
                }
            }
        }

        private void MediaPlayerStateChange(StingrayMediaPlayer mediaPlayer) {
            MediaPlayerState state = mediaPlayer.State;
            // Only the slot-0 player, and only while Play is in effect, may change Status, start
            // playing or raise Ended; other players can only leave the bench here.
            bool isCurrent = GetMediaPlayer(0) == mediaPlayer && internalStatus == InternalStatus.Playing;
            switch (state) {
                case MediaPlayerState.PlaybackCompleted:
                    if (isCurrent) {
                        ended(this, new EndedEventArgs(false, idList[0]));
                    }
                    break;
                case MediaPlayerState.Error:
                    if (isCurrent) {
                        string id = idList[0];
                        // The failing source is cleared from slot 0 before Ended is raised with
                        // the error flag set and the id the slot had.
                        InternalSetSourceUri(0, null, null);
                        ended(this, new EndedEventArgs(true, id));
                    } else if (waitingBenchMediaPlayers.Remove(mediaPlayer)) {
                        ReleaseMediaPlayer(mediaPlayer);
                    }
                    CheckForPreloading();
                    break;
                case MediaPlayerState.Prepared:
                    if (isCurrent) {
                        StartMediaPlayer(mediaPlayer);
                    }
                    else if (waitingBenchMediaPlayers.Remove(mediaPlayer)) {
                        QueueMediaPlayerForReuse(mediaPlayer);
                    }
                    // A finished prepare frees the way for the next slot to start preloading, and
                    // so does an error.
                    CheckForPreloading();
                    break;
                case MediaPlayerState.Preparing:
                    if (isCurrent) {
                        Status = AudioPlayerStatus.Loading;
                    }
                    break;
                case MediaPlayerState.Started:
                    if (isCurrent) {
                        Status = AudioPlayerStatus.Playing;
                    }
                    break;
            }
        }

        /// <summary>
        /// Buffering events are re-queued on taskHelper, so the preload check runs as a queued
        /// action like the other state handling.
        /// </summary>
        private void OnBufferingCompleted(object sender, EventArgs eventArgs) {
            taskHelper.QueueAction(CheckForPreloading);
        }

        private void OnElapsed() {
            if (AudioPlayerStatus.Playing == Status || Status == AudioPlayerStatus.Loading) {
                StingrayMediaPlayer mediaPlayer = GetMediaPlayer(0);
                // Reports zero while the player is missing, Preparing or in Error, and the
                // player's position otherwise.
                CurrentTime = mediaPlayer != null && MediaPlayerState.Error != mediaPlayer.State && MediaPlayerState.Preparing != mediaPlayer.State ? mediaPlayer.CurrentPosition : TimeSpan.Zero;
            }
            else {
                CurrentTime = TimeSpan.Zero;
            }
        }

        private void OnStateChanged(object sender, EventArgs e) {
            // State events are handled as queued actions. The sender is cast to
            // StingrayMediaPlayer, which matches every subscription this class makes.
            var mediaPlayer = (StingrayMediaPlayer) sender;
            taskHelper.QueueAction(() => {
                MediaPlayerStateChange(mediaPlayer);
            });
        }

        private void OnTimerElapsed() {
            // Queues the refresh and re-posts itself, giving one tick every UPDATE_INTERVAL_MILLIS
            // until CancelTimer removes the pending post.
            taskHelper.QueueAction(OnElapsed);
            WorkerThreadQueue.PostDelayed(OnTimerElapsed, UPDATE_INTERVAL_MILLIS);
        }

        private void QueueMediaPlayerForReuse(StingrayMediaPlayer mediaPlayer) {
            // The player is reset whether it ends up pooled or released; once the pool holds
            // three, further players are released.
            mediaPlayer.Reset();
            if (unusedMediaPlayers.Count < MAX_UNUSED_PLAYER) {
                unusedMediaPlayers.Enqueue(mediaPlayer);
            }
            else {
                ReleaseMediaPlayer(mediaPlayer);
            }
        }

        private void ReleaseMediaPlayer(StingrayMediaPlayer mediaPlayer) {
            // Unsubscribing before Release means a released player can no longer queue state or
            // buffering work.
            mediaPlayer.StateChanged -= OnStateChanged;
            mediaPlayer.BufferingCompleted -= OnBufferingCompleted;
            mediaPlayer.Release();
        }

        private void StartMediaPlayer(StingrayMediaPlayer mediaPlayer) {
            // Volume is applied just before Start, which also covers changes skipped while the
            // player was Preparing.
            mediaPlayer.SetVolume(volume, volume);
            mediaPlayer.Start();
        }

        /// <summary>
        /// Brings the slot-0 player in line with a Play request or a new slot-0 source, then
        /// updates the timer.
        /// </summary>
        private void UpdatePlayer() {
            StingrayMediaPlayer mediaPlayer = GetMediaPlayer(0);
            if (mediaPlayer != null) {
                var state = mediaPlayer.State;
                switch (state) {
                    case MediaPlayerState.Error: {
                        var id = idList[0];
                        // The failing source is logged and cleared from slot 0, and Ended reports
                        // it with the error flag set.
                        Logs.Warning(() => "AudioPlayer in ErrorState For Uri: " + id, "stingray_player");
                        InternalSetSourceUri(0, null, null);
                        ended(this, new EndedEventArgs(true, id));
                        break;
                    }
                    case MediaPlayerState.Prepared:
                    case MediaPlayerState.Started:
                    case MediaPlayerState.Paused:
                    case MediaPlayerState.PlaybackCompleted:
                        // Shows Loading until the Started state event changes it to Playing.
                        Status = AudioPlayerStatus.Loading;
                        StartMediaPlayer(mediaPlayer);
                        break;
                    case MediaPlayerState.Preparing:
                        Status = AudioPlayerStatus.Loading;
                        break;
                    case MediaPlayerState.Initialized:
                    case MediaPlayerState.Stopped:
                        // A player not yet preparing is handed to the preload walk, which starts
                        // at slot 0; its Prepared event then starts playback.
                        CheckForPreloading();
                        break;
                    default:
                        break;
                }
            }
            else {
                // With no source in slot 0, a pending Play shows Loading until a source arrives;
                // otherwise Status is Stopped.
                switch (internalStatus) {
                    case InternalStatus.Playing:
                        Status = AudioPlayerStatus.Loading;
                        break;
                    case InternalStatus.Stopped:
                        Status = AudioPlayerStatus.Stopped;
                        break;
                }
            }
            UpdateTimer();
        }

        private void UpdatePlayerVolume() {
            StingrayMediaPlayer mediaPlayer = GetMediaPlayer(0);
            // A Preparing player is skipped; StartMediaPlayer applies the volume once the player
            // is ready.
            if (mediaPlayer != null && mediaPlayer.State != MediaPlayerState.Preparing) {
                mediaPlayer.SetVolume(volume, volume);
            }
        }

        private void UpdateTimer() {
            // Starts the repeating tick at most once and refreshes CurrentTime immediately; any
            // other status cancels the tick and resets the time to zero.
            if (AudioPlayerStatus.Playing == Status || Status == AudioPlayerStatus.Loading) {
                if (!timerIsRunning) {
                    WorkerThreadQueue.PostDelayed(OnTimerElapsed, UPDATE_INTERVAL_MILLIS);
                    timerIsRunning = true;
                }
                OnElapsed();
            }
            else {
                CancelTimer();
                CurrentTime = TimeSpan.Zero;
            }
        }


        private enum InternalStatus {
            Playing,
            Stopped
        }
    }
}
