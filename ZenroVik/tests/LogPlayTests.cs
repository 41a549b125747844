/*
 * Tests LogPlaySystem with a ManualClock and ManualTimer registered in ObjectFactory, so the play
 * times and the moment of sending are set by the test. The first test follows the whole path:
 * LogStorageStrategy stores a play in an in-memory stream, sends it to the songs service when the
 * timer fires, and removes it from storage once the server has it. The second test uses
 * RecordingStrategy to check the rules applied at StopLog: a play under one second is dropped, and
 * a play longer than the song is cut to the song's length.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Stingray.Utils.API;
using Xunit;
using ZenroVik.LogPlay;
using ZenroVik.Network;
using ZenroVik.Network.DataSources;

namespace ZenroVik.Tests
{
    public class LogPlayTests
    {
        [Fact]
        public void PlayIsStoredThenSentToTheServerAndForgotten()
        {
            var clock = new ManualClock();
            var timer = new ManualTimer();
            // Registered before anything is built, so the code under test gets the manual clock
            // and timer when it asks ObjectFactory.
            ObjectFactory.AddItem<ISystemTimeProvider>(() => clock);
            ObjectFactory.AddItem<ITimer>(() => timer);
            using (var service = new SongsService(Catalogues.Nursery))
            {
                var factory = new RequestFactory { BaseServerUrl = service.BaseUrl, Sku = "kidsKaraoke" };
                var strategy = new LogStorageStrategy(factory);
                MemoryStream stored = null;
                // The reader hands out a fresh copy of the stored bytes, or null before anything
                // was written. The writer replaces stored with an empty stream, so each save
                // rewrites the whole store.
                strategy.SetDelegate(() => stored == null ? null : new MemoryStream(stored.ToArray()),
                    () => stored = new MemoryStream());
                var logPlaySystem = new LogPlaySystem("device-1", "android", strategy) { AppType = AppType.Full };
                logPlaySystem.Init();

                // The last argument is the song length in seconds, as the cap in the second test
                // shows. The clock then moves 30 seconds, which is sent as dp=30.
                logPlaySystem.StartLog("765", MixType.Voice, 88);
                clock.Advance(System.TimeSpan.FromSeconds(30));
                logPlaySystem.StopLog();

                Assert.Contains("<playItem dt=\"2024-05-01T10:00:00", StoredText(stored));
                timer.Fire();
                // Settle.Until waits until the server has recorded the play.
                Settle.Until(() => service.Server.Plays.Count == 1);
                // The sent line joins the Sku, device id and platform with the play's fields: song
                // id, seconds played, mix type code, start time and app type.
                Assert.Equal("kidsKaraoke device-1 android sid=765,dp=30,mt=C,dt=2024-05-01T10:00:00,apptype=full",
                    service.Server.Plays[0]);
                // The play leaves storage only after the server has it.
                Settle.Until(() => !StoredText(stored).Contains("<playItem"));
            }
        }

        [Fact]
        public void PlaysAreCappedToTheSongAndThoseUnderOneSecondDropped()
        {
            var clock = new ManualClock();
            ObjectFactory.AddItem<ISystemTimeProvider>(() => clock);
            var strategy = new RecordingStrategy();
            var logPlaySystem = new LogPlaySystem("device-1", "android", strategy);

            logPlaySystem.StartLog("765", MixType.Voice, 88);
            clock.Advance(System.TimeSpan.FromMilliseconds(900));
            logPlaySystem.StopLog();
            // 900 ms is under one second, so StopLog never hands this play to the strategy.
            Assert.Empty(strategy.Stopped);

            logPlaySystem.StartLog("769", MixType.A, 24);
            clock.Advance(System.TimeSpan.FromSeconds(100));
            logPlaySystem.StopLog();
            LogPlayItemDs item = Assert.Single(strategy.Stopped);
            Assert.Equal("769", item.SongId);
            // 100 seconds of play are capped at the 24-second song length.
            Assert.Equal(24, item.DurationPlayedInSec);
            // AppType is never set in this test, and the item reads as Demo.
            Assert.Equal(AppType.Demo, item.AppType);
        }

        private static string StoredText(MemoryStream stored)
        {
            return Encoding.UTF8.GetString(stored.ToArray());
        }

        private sealed class RecordingStrategy : ILogStrategy
        {
            public readonly List<LogPlayItemDs> Stopped = new List<LogPlayItemDs>();

            public string DeviceId { get; set; }

            public string Platform { get; set; }

            public void Init()
            {
            }

            public void OnLogStart(LogPlayItemDs item)
            {
            }

            public void OnLogStop(LogPlayItemDs item)
            {
                // OnLogStart does nothing, so Stopped holds only the plays that passed StopLog's
                // checks.
                Stopped.Add(item);
            }
        }
    }
}
