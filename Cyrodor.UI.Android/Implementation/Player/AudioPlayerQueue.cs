using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Core.Players;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.Implementation.Player {
    /// <summary>
    /// An IAudioPlayer that plays its sources as a queue: position 0 plays, positions 1 and 2 are
    /// preloaded, and when the current song ends, played through or failed, the next ones move up
    /// one position and playback goes on with them.
    /// </summary>
    internal class AudioPlayerQueue : NotifyProperty, IAudioPlayer {
        /** <summary>The number of positions the queue keeps: the current song and two preloads.</summary> */
        private const int QUEUE_LENGTH = 3;

        private readonly AudioPlayerImpl player;
        /// <summary>
        /// The sources by position, as last set; guarded by itself because Ended arrives on the
        /// player's task queue.
        /// </summary>
        private readonly List<Source> sources = new List<Source>();
        private EventHandler<EndedEventArgs> ended = delegate {};


        /** <summary>Creates the queue on the application context.</summary> 
            <param name="threads">The Threads.</param> 
            */
        public AudioPlayerQueue(IThreads threads) {
            player = new AudioPlayerImpl(global::Android.App.Application.Context, threads);
            player.PropertyChanged += OnPlayerPropertyChanged;
            player.Ended += OnPlayerEnded;
        }

        /** <inheritdoc cref="IAudioPlayer.AlarmModeEnabled" />*/
        public bool AlarmModeEnabled {
            get { return player.AlarmModeEnabled; }
            set { player.AlarmModeEnabled = value; }
        }

        /** <inheritdoc cref="IAudioPlayer.CurrentTime" />*/
        public TimeSpan CurrentTime {
            get { return player.CurrentTime; }
        }

        /** <inheritdoc cref="IAudioPlayer.Status" />*/
        public AudioPlayerStatus Status {
            get { return player.Status; }
        }

        /** <inheritdoc cref="IAudioPlayer.SupportSeek" />*/
        public bool SupportSeek {
            get { return player.SupportSeek; }
        }

        /** <inheritdoc cref="IAudioPlayer.Volume" />*/
        public float Volume {
            get { return player.Volume; }
            set { player.Volume = value; }
        }

        /** <inheritdoc cref="IAudioPlayer.ClearAllSources" />*/
        public void ClearAllSources() {
            lock (sources) {
                sources.Clear();
            }
            player.ClearAllSources();
        }

        /** <inheritdoc cref="IAudioPlayer.Play" />*/
        public void Play() {
            player.Play();
        }

        /** <inheritdoc cref="IAudioPlayer.Release" />*/
        public void Release() {
            player.Release();
        }

        /** <inheritdoc cref="IAudioPlayer.SetSourceUri" />*/
        public void SetSourceUri(int position, Uri uri, string id, int offsetInMs) {
            lock (sources) {
                while (sources.Count <= position) {
                    sources.Add(null);
                }
                sources[position] = uri != null ? new Source { Uri = uri, Id = id } : null;
            }
            player.SetSourceUri(position, uri, id, offsetInMs);
        }

        /** <inheritdoc cref="IAudioPlayer.Stop" />*/
        public void Stop() {
            player.Stop();
        }

        /** <inheritdoc cref="IAudioPlayer.SwitchListeningMode" />*/
        public void SwitchListeningMode(ListeningMode listeningMode) {
            player.SwitchListeningMode(listeningMode);
        }

        /** <inheritdoc cref="IAudioPlayer.Ended" />*/
        public event EventHandler<EndedEventArgs> Ended {
            add { ended += value; }
            remove { ended -= value; }
        }


        /// <summary>
        /// Listeners hear about the ended song first, then the queue moves up. A song that moves
        /// to position 0 keeps the player that preloaded it.
        /// </summary>
        private void OnPlayerEnded(object sender, EndedEventArgs e) {
            ended(this, e);

            List<Source> moved;
            lock (sources) {
                if (sources.Count == 0 || sources[0] == null || sources[0].Id != e.SongId) {
                    // The song was replaced or removed meanwhile: the new order stands.
                    return;
                }
                sources.RemoveAt(0);
                moved = new List<Source>(sources);
            }

            // With nothing left to play the player stops, so its status ends as Stopped.
            if (moved.Count == 0 || moved[0] == null) {
                player.Stop();
            }
            for (int position = 0; position < QUEUE_LENGTH; position++) {
                Source source = position < moved.Count ? moved[position] : null;
                SetSourceUri(position, source?.Uri, source?.Id, 0);
            }
        }

        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e) {
            NotifyPropertyChanged(e.PropertyName);
        }


        private class Source {
            public Uri Uri;
            public string Id;
        }
    }
}
