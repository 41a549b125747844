/*
 * Tracks one song play at a time and reports it to the logging strategy given to the constructor.
 * StartLog creates an item stamped with the current time and sends it to the strategy's start
 * callback. StopLog measures the elapsed seconds, caps them at the duration passed to StartLog,
 * and sends the item to the stop callback only when the result is positive. Starting a different
 * song or mix stops the current one first, so start and stop calls need not be paired. Init only
 * forwards to the strategy.
 */
using System;
using Stingray.Utils.API;
using ZenroVik.Network.DataSources;

namespace ZenroVik.LogPlay
{
    public class LogPlaySystem : ILogPlaySystem
    {
        /// <summary>
        /// Receives every start and stop event; its DeviceId and Platform are set once in the
        /// constructor.
        /// </summary>
        private readonly ILogStrategy impl;
        private readonly ISystemTimeProvider timeProvider = ObjectFactory.CreateAbstract<ISystemTimeProvider>();

        /// <summary>
        /// Null whenever no play is being logged.
        /// </summary>
        private LogPlayItemDs currentSongItem;
        /// <summary>
        /// Upper bound in seconds for the duration logged for the current item.
        /// </summary>
        private int songDuration;

        public AppType AppType { get; set; }

        public LogPlaySystem(string deviceId, string platform, ILogStrategy implStrategy)
        {
            this.impl = implStrategy;
            this.impl.DeviceId = deviceId;
            this.impl.Platform = platform;

        }

        public void Init()
        {
            this.impl.Init();
        }

        public void StartLog(string songId, MixType mix, int maxDuration)
        {
            if (this.currentSongItem != null)
            {
                // A repeated start for the same song and mix keeps the original item and its start
                // time, so elapsed time is not reset.
                if (currentSongItem.SongId == songId && currentSongItem.MixType == mix)
                {
                    //Log is already started for the same song
                    return;
                }
                // Any other song or mix closes the open item first, and that item is reported with
                // its own cap.
                this.StopLog();
            }
            
            this.songDuration = maxDuration;
            this.currentSongItem = ObjectFactory.Create<LogPlayItemDs>();
            this.currentSongItem.DatePlayed = this.timeProvider.Now();
            this.currentSongItem.SongId = songId;
            this.currentSongItem.MixType = mix;
            this.currentSongItem.DurationPlayedInSec = 0;
            this.currentSongItem.AppType = this.AppType;
            this.impl.OnLogStart(this.currentSongItem);
        }

        public void StopLog()
        {
            LogPlayItemDs endingItem = currentSongItem;
            // Cleared before the null check, so a second StopLog call finds nothing and returns at
            // once.
            this.currentSongItem = null;
            //It's not started or it's already stopped, exit.
            if (endingItem == null)
            {
                return;
            }

            TimeSpan duration = this.timeProvider.Now() - endingItem.DatePlayed;
            // Elapsed time under one second counts as zero. Convert.ToInt32 then rounds to the
            // nearest whole number, with halves going to the even one: 3.6 s gives 4, and 2.5 s
            // gives 2.
            double playDuration = duration.TotalSeconds < 1 ? 0 : duration.TotalSeconds;
            endingItem.DurationPlayedInSec = Convert.ToInt32(playDuration);
            // For example, maxDuration 180 with 200 s elapsed logs 180.
            if (this.songDuration < endingItem.DurationPlayedInSec)
            {
                // The maximum duration that can be logged is the song's time.
                endingItem.DurationPlayedInSec = this.songDuration;
            }

            // Items that come out as zero or negative are dropped without a stop callback,
            // although their start was already reported.
            if (0 < endingItem.DurationPlayedInSec)
            {
                this.impl.OnLogStop(endingItem);
            }
        }


    }
}
