using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Stingray.Utils.API;

namespace MeldaVex.API.Cache
{
    /// <summary>
    /// One entry of the disk cache index: the Uri and version of an item, the number of the file
    /// holding it and the day it was last used. Only these four are saved; the delegates waiting
    /// for an item still being downloaded are not.
    /// </summary>
    [DataContract]
    public class FileCacheItem : IDelegateHolder<CacheDelegate>
    {
        private readonly List<CacheDelegate> delegates = new List<CacheDelegate>();

        [DataMember]
        public int FileIndex { get; set; }

        /// <summary>
        /// False while the item is being downloaded and written; items not written are not saved.
        /// </summary>
        public bool IsWritten { get; set; }

        [DataMember]
        public Uri Key { get; set; }

        [DataMember]
        public int LastDayUsed { get; set; }

        [DataMember]
        public int Version { get; set; }

        public void AddDelegate(CacheDelegate itemDelegate)
        {
            delegates.Add(itemDelegate);
        }

        public void Initialize(Uri key, int version, bool isWritten)
        {
            Key = key;
            Version = version;
            IsWritten = isWritten;
        }

        /// <summary>
        /// Calls every waiting delegate with the item's data, then forgets them all.
        /// </summary>
        public void NotifyAllDelegate(object data)
        {
            CacheDelegate[] waiting = delegates.ToArray();
            delegates.Clear();

            foreach (CacheDelegate cacheDelegate in waiting)
            {
                cacheDelegate(data);
            }
        }

        public void RemoveDelegate(CacheDelegate itemDelegate)
        {
            delegates.Remove(itemDelegate);
        }
    }
}
