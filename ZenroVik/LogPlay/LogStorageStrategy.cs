using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stingray.Utils.API;
using ZenroVik.Network;
using ZenroVik.Network.DataSources;
using ZenroVik.Network.Request;

namespace ZenroVik.LogPlay
{
    /// <summary>
    /// Simple logging sending strategy
    /// </summary>
    public class LogStorageStrategy : ILogStrategy
    {
        /// <summary>
        /// Local log storage
        /// </summary>
        private readonly LogPlayStorage storage = ObjectFactory.Create<LogPlayStorage>();

        /// <summary>
        /// Request factory
        /// </summary>
        private readonly RequestFactory requestFactory;

        /// <summary>
        /// Sending timer
        /// </summary>
        private readonly ITimer sendTimer;

        /// <summary>
        /// Default timer
        /// </summary>
        internal const int TIMER_SEND_TO_SERVER_DELAY_IN_SEC = 30;

        /// <summary>
        /// Holding logs
        /// </summary>
        private List<LogPlayItemDs> itemsBeingSent;

        /// <summary>
        /// Platform
        /// </summary>
        public string Platform { get; set; }

        /// <summary>
        /// Device id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="factory"></param>
        public LogStorageStrategy(RequestFactory factory)
        {
            requestFactory = factory;
            sendTimer = ObjectFactory.CreateAbstract<ITimer>();
            sendTimer.Interval = TimeSpan.FromSeconds(TIMER_SEND_TO_SERVER_DELAY_IN_SEC);
            sendTimer.Elapsed += TimerOnElapsed;
        }

        /// <summary>
        /// Set read and write method for the storage
        /// </summary>
        /// <param name="readStream"></param>
        /// <param name="writeStream"></param>
        public void SetDelegate(Func<Stream> readStream, Func<Stream> writeStream)
        {
            storage.SetDelegate(readStream, writeStream);
        }

        /// <summary>
        /// Start local sending strategy
        /// </summary>
        void ILogStrategy.Init()
        {
            // Logs left from an earlier session are loaded and sent right away instead of waiting
            // for the next song to stop.
            storage.Load();
            SendLogToServer();
        }

        /// <summary>
        /// Stop timer when we start a new song
        /// </summary>
        /// <param name="item"></param>
        void ILogStrategy.OnLogStart(LogPlayItemDs item)
        {
            sendTimer.Stop();
        }

        /// <summary>
        /// On log end, start storage, then start LogTimer
        /// </summary>
        /// <param name="item"></param>
        void ILogStrategy.OnLogStop(LogPlayItemDs item)
        {
            storage.AddItem(item);
            // The item is written to the stream before the timer starts, so a log survives even if
            // the app closes before the send.
            storage.Store();
            // Sending is deferred by the timer delay, so a quick next song calls OnLogStart, stops
            // the timer, and batches its log with this one.
            sendTimer.Start(false);
        }

        /// <summary>
        /// Send logs to the server and remove all the stored ones
        /// </summary>
        void SendLogToServer()
        {
            // A non-null field means a send is still in flight, so a timer tick or Init during
            // that time does nothing and the same items are never posted twice.
            if (itemsBeingSent == null)
            {
                var itemsToSend = storage.LogPlayItems;
                // Locking the stored list while copying it keeps an item added during the copy
                // from being caught half-way. The lock only covers code that locks the same list.
                lock (itemsToSend)
                {
                    if (0 < itemsToSend.Count)
                    {
                        // A snapshot is sent so that songs stored while the request is in flight
                        // stay in storage and are not removed when it succeeds. An empty store
                        // leaves the field null, so no request is made.
                        itemsBeingSent = new List<LogPlayItemDs>(itemsToSend);
                    }
                }

                if (itemsBeingSent != null)
                {
                    var promise = requestFactory.Create<LogPlayRequest>().SendRequest(itemsBeingSent, requestFactory.Sku, DeviceId, Platform);
                    promise.OnThen += (obj) =>
                    {
                        // Only the snapshot is removed, and only on success. After a failure the
                        // items stay stored and are retried on the next send.
                        storage.RemoveItems(itemsBeingSent);
                        storage.Store();
                    };

                    // Clearing the field on every outcome, success or failure, reopens sending.
                    // Otherwise one failed request would block all later sends.
                    promise.OnAlways += () => { itemsBeingSent = null; };
                }
            }
        }

        /// <summary>
        /// Time for the storage to be send
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void TimerOnElapsed(object sender, EventArgs eventArgs)
        {
            SendLogToServer();
        }
    }
}
