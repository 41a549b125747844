using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ZenroVik.Network.DataSources;

namespace ZenroVik.LogPlay
{
    /// <summary>
    /// Plays kept until they are sent, stored as a LogPlayDs document in the streams the delegates
    /// give.
    /// </summary>
    public class LogPlayStorage
    {
        /// <summary>
        /// One list for the storage's life, so callers may lock it.
        /// </summary>
        private readonly List<LogPlayItemDs> logPlayItems = new List<LogPlayItemDs>();

        private Func<Stream> getReadStream;

        private Func<Stream> getWriteStream;

        /// <summary>
        /// Stored plays; lock the list while reading it.
        /// </summary>
        public List<LogPlayItemDs> LogPlayItems
        {
            get { return logPlayItems; }
        }

        public void AddItem(LogPlayItemDs item)
        {
            lock (logPlayItems)
            {
                logPlayItems.Add(item);
            }
        }

        /// <summary>
        /// Replaces the plays with the stored ones. A null or empty stream stores none.
        /// </summary>
        public void Load()
        {
            Stream readStream = getReadStream == null ? null : getReadStream();
            if (readStream == null)
            {
                return;
            }

            LogPlayDs logPlayDs = null;
            using (readStream)
            {
                if (0 < readStream.Length)
                {
                    logPlayDs = (LogPlayDs) new XmlSerializer(typeof (LogPlayDs)).Deserialize(readStream);
                }
            }

            lock (logPlayItems)
            {
                logPlayItems.Clear();
                if (logPlayDs != null && logPlayDs.Items != null)
                {
                    logPlayItems.AddRange(logPlayDs.Items);
                }
            }
        }

        /// <summary>
        /// Removes the given plays, compared by reference.
        /// </summary>
        public void RemoveItems(IEnumerable<LogPlayItemDs> items)
        {
            lock (logPlayItems)
            {
                foreach (LogPlayItemDs item in items.ToList())
                {
                    logPlayItems.Remove(item);
                }
            }
        }

        public void SetDelegate(Func<Stream> readStream, Func<Stream> writeStream)
        {
            getReadStream = readStream;
            getWriteStream = writeStream;
        }

        /// <summary>
        /// Writes all the plays. A null stream stores nothing.
        /// </summary>
        public void Store()
        {
            Stream writeStream = getWriteStream == null ? null : getWriteStream();
            if (writeStream == null)
            {
                return;
            }

            using (writeStream)
            {
                lock (logPlayItems)
                {
                    new XmlSerializer(typeof (LogPlayDs)).Serialize(writeStream, new LogPlayDs
                    {
                        Items = new List<LogPlayItemDs>(logPlayItems)
                    });
                }
            }
        }
    }
}
