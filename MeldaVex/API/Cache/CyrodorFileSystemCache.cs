/*
 * Serves versioned items by Uri through three tiers: the in-memory CyrodorCache, numbered disk
 * files indexed in FileSystem, and a fetch through the memory cache's RequestItem when neither
 * holds a usable copy. Initialize must run first; it loads the saved index, drops entries unused
 * for more than seven days, and captures the worker and UI queues. On a miss, the caller's
 * delegate waits on the pending item, a worker-queue callback writes the result to disk, and a
 * UI-queue post then notifies every waiting delegate. Changing a last-used day or completing a
 * write restarts a 30-second timer, whose handler serializes the written entries in the
 * background. Shared state is guarded by locking on the instance.
 */
using Stingray.Logging.API;
using Cyrodor.Threading.Core;
using Stingray.Utils.API;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace MeldaVex.API.Cache
{
    /// <summary>
    /// Two-level cache: an in-memory CyrodorCache in front of numbered files on disk, with a saved
    /// index mapping each Uri to its file number, version and last day used. Subclasses supply the
    /// actual file and stream operations.
    /// </summary>
    public abstract class CyrodorFileSystemCache : ICyrodorCache
    {
        protected const string CACHE_FILE_NAME = "CacheFile";
        protected const string FILE_INDEX_NAME = "NewFileIndex";
        protected const string LISTING_NAME = "listing";

        /// <summary>
        /// An item loaded from the index is dropped when its last-used day plus this value is below
        /// the current day; for example, an item last used on day 100 is kept through day 107 and
        /// dropped on day 108.
        /// </summary>
        private const int CACHE_ITEM_VALIDITY_IN_DAYS = 7;
        private const string DEFAULT_FILE_SYSTEM_NAME = "DefaultFileSystem";
        /// <summary>
        /// Each RefreshSaveTimer call cancels the pending save and restarts this wait, so a burst
        /// of updates leads to one save 30 seconds after the last one.
        /// </summary>
        private const long SAVE_DELAY_MS = 30000;

        private readonly CyrodorCache memoryCache;
        /// <summary>
        /// Every stored LastDayUsed counts whole days from this date, so changing it would shift
        /// the expiry of entries already saved.
        /// </summary>
        private readonly DateTime cacheExpirationTimeBaseline = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly TaskHelper taskHelper = ObjectFactory.Create<TaskHelper>();
        /// <summary>
        /// Set to the day of the latest request and also used as the stamp for items that the
        /// worker callback writes.
        /// </summary>
        private int currentDay;
        /// <summary>
        /// Holds the delegates waiting on items not yet on disk; they are released when the write
        /// attempt for that item finishes.
        /// </summary>
        private ItemDelegateLookup<CacheDelegate, FileCacheItem> lookupObject;
        private IUIThreadQueue uiThreadQueue;
        private IWorkerThreadQueue workerThreadQueue;

        protected CyrodorFileSystemCache()
        {
            memoryCache = ObjectFactory.Create<CyrodorCache>();
        }

        public DataConverterDelegate DataConverter
        {
            get { return memoryCache.DataConverter; }
            set { memoryCache.DataConverter = value; }
        }

        public int MaxNbDownload
        {
            get { return memoryCache.MaxNbDownload; }
            set { memoryCache.MaxNbDownload = value; }
        }

        /// <summary>
        /// Holds every known item, written or pending, but only written entries are saved.
        /// </summary>
        protected CyrodorDictionary<Uri, FileCacheItem> FileSystem { get; private set; }
        protected string FileSystemName { get; private set; }

        /// <summary>
        /// Next file number to hand out; CreateNewCacheItem uses it and then increments it, and
        /// loading sets it to one past the largest kept number.
        /// </summary>
        protected int NewFileIndex { get; set; }

        /// <summary>
        /// Empties only the memory tier; the disk files and the index remain, which ResetFileSystem
        /// handles.
        /// </summary>
        public void ClearCache()
        {
            lock (this)
            {
                memoryCache.ClearCache();
            }
        }

        public void Initialize(int maxCachedSize, IThreads threads)
        {
            Initialize(DEFAULT_FILE_SYSTEM_NAME, maxCachedSize, threads);
        }

        public void Initialize(string fileSystemName, int maxCachedSize, IThreads threads)
        {
            // The day is taken here for the expiry check on load, and again on each request, so
            // items are stamped with the day they were used.
            currentDay = GetDaysSinceBaseline(DateTime.Now);

            memoryCache.Initialize(maxCachedSize, threads);

            // Starts at 1 before loading; LoadFileSystemFromFile then raises it past the largest
            // kept file number.
            NewFileIndex = 1;
            FileSystemName = fileSystemName;
            InitializeCachePath();
            FileSystem = ObjectFactory.Create<CyrodorDictionary<Uri, FileCacheItem>>();
            lookupObject = ObjectFactory.Create<ItemDelegateLookup<CacheDelegate, FileCacheItem>>();

            // Relies on the cache path, FileSystem and currentDay being set above; if it fails, it
            // clears both tiers instead of throwing.
            LoadFileSystemFromFile();
            workerThreadQueue = threads.Worker;
            uiThreadQueue = threads.Ui;
        }

        /// <summary>
        /// The removed delegate is not notified when its pending item finishes.
        /// </summary>
        public void RemoveDelegate(CacheDelegate target)
        {
            lock (this)
            {
                lookupObject.RemoveDelegate(target);
            }
        }

        /// <summary>
        /// The memory tier is checked outside the lock; on a miss, the disk index decides between
        /// serving the file, joining a pending fetch or starting a new one. For example, a request
        /// for version 3 that finds a stored version 2 discards that entry and its file, then
        /// starts a new fetch.
        /// </summary>
        public void RequestItem(Uri url, int version, CacheDelegate cacheDelegate)
        {
            if (memoryCache.CallDelegateIfItemExist(url, version, cacheDelegate))
                return;

            lock (this)
            {
                currentDay = GetDaysSinceBaseline(DateTime.Now);
                FileCacheItem cacheItem = GetMainCacheItem(url, version);

                if (cacheItem != null)
                {
                    if (cacheItem.IsWritten)
                    {
                        // A null result means the file could not be read, so the entry is
                        // forgotten and a new fetch starts below.
                        IDisposable data = GetFileItemData(cacheItem);

                        if (data != null)
                        {
                            // The disk data is promoted to the memory cache, and the second
                            // CallDelegateIfItemExist answers from there. If it still misses,
                            // the memory cache did not keep it, and the disk data is handed over.
                            memoryCache.AddItemToCache(url, version, data);

                            // Only a change of day marks the index as changed, so repeated use on
                            // the same day triggers no save.
                            if (cacheItem.LastDayUsed != currentDay)
                            {
                                cacheItem.LastDayUsed = currentDay;
                                RefreshSaveTimer();
                            }

                            if (!memoryCache.CallDelegateIfItemExist(url, version, cacheDelegate))
                            {
                                cacheDelegate(data);
                            }
                            return;
                        }
                        else
                        {
                            FileSystem.Remove(url);
                        }
                    }
                    else
                    {
                        // The item is still pending, so this caller waits with the others and is
                        // notified when the write attempt ends.
                        lookupObject.AddDelegateToItem(cacheDelegate, cacheItem);
                        return;
                    }
                }

                // AddToFileSystem returns null when the Uri is already present; every path that
                // reaches here has removed it or never had it.
                FileCacheItem fileCacheItem = AddToFileSystem(url, version);

                if (!fileCacheItem.IsWritten)
                {
                    // Receives the fetch result; the disk write runs on the worker queue under the
                    // lock, and notification then moves to the UI queue.
                    CacheDelegate workerThreadDelegate = data =>
                    {
                        workerThreadQueue.Post(() =>
                        {
                            lock (this)
                            {
                                // Null data or a failed write leaves the item unwritten; the entry
                                // is removed only if it is still the one this fetch created, so a
                                // newer entry for the same Uri stays.
                                if (data != null && CacheDataToFile(data, fileCacheItem.FileIndex))
                                {
                                    fileCacheItem.IsWritten = true;
                                    // Uses currentDay as it stood at the write, which is the day
                                    // of the latest request, not a fresh reading of the clock.
                                    fileCacheItem.LastDayUsed = currentDay;
                                    RefreshSaveTimer();
                                }
                                else if (FileSystem.ContainsKey(url) && FileSystem[url] == fileCacheItem)
                                {
                                    FileSystem.Remove(url);
                                }

                                uiThreadQueue.Post(() =>
                                {
                                    lock (this)
                                    {
                                        // The item leaves the lookup before notifying, and every
                                        // waiting delegate gets the data as received, even when
                                        // the write failed.
                                        lookupObject.RemoveItem(fileCacheItem);
                                        fileCacheItem.NotifyAllDelegate(data);
                                    }
                                });
                            }
                        });
                    };

                    // Registered before the request, so this delegate is already waiting however
                    // soon the result arrives.
                    lookupObject.AddDelegateToItem(cacheDelegate, fileCacheItem);
                    memoryCache.RequestItem(url, version, workerThreadDelegate);
                }
            }
        }

        /// <summary>
        /// Forgets every entry and pending delegate, restarts file numbering at 1 and has the
        /// subclass empty the directory; the memory tier is not touched.
        /// </summary>
        public void ResetFileSystem()
        {
            lock (this)
            {
                FileSystem.Clear();
                lookupObject.ClearLookup();
                NewFileIndex = 1;
                CleanDirectory();
            }
        }

        internal void TestCache()
        {
            memoryCache.TestCache();
        }

        /// <summary>
        /// Subclass storage hooks, keyed by file number; an IOException from CacheDataFromFile
        /// becomes a null result in GetFileItemData, and CacheDataToFile reports failure by
        /// returning false.
        /// </summary>
        protected abstract IDisposable CacheDataFromFile(int fileIndex);
        protected abstract bool CacheDataToFile(object data, int fileIndex);
        protected abstract void CleanDirectory();
        /// <summary>
        /// A null stream means no saved index, and LoadFileSystemFromFile then starts with an empty
        /// disk tier.
        /// </summary>
        protected abstract Stream CreateReadStream();
        protected abstract Stream CreateWriteStream();
        protected abstract bool DataExist(int fileIndex);
        protected abstract void DeleteCacheFile(int fileIndex);
        protected abstract void InitializeCachePath();

        protected virtual void LoadFileSystemFromFile()
        {
            try
            {
                using (Stream stream = CreateReadStream())
                {
                    if (stream != null)
                    {
                        // Reads the list of written entries that SaveFileSystemToFile produced.
                        List<FileCacheItem> cacheItems =
                            (List<FileCacheItem>)
                                new DataContractSerializer(typeof (List<FileCacheItem>)).ReadObject(stream);

                        int biggestIndex = 0;
                        foreach (FileCacheItem cacheItem in cacheItems)
                        {
                            // An expired entry has its file deleted and is not added to the index.
                            if (cacheItem.LastDayUsed + CACHE_ITEM_VALIDITY_IN_DAYS < currentDay)
                            {
                                DeleteCacheFile(cacheItem.FileIndex);
                            }
                            else
                            {
                                // Each kept entry is rebuilt as a fresh written item, and the
                                // deserialized object is not put in the index.
                                FileCacheItem fileCacheItem = new FileCacheItem();
                                fileCacheItem.Initialize(cacheItem.Key, cacheItem.Version, true);
                                fileCacheItem.FileIndex = cacheItem.FileIndex;
                                fileCacheItem.LastDayUsed = cacheItem.LastDayUsed;

                                if (cacheItem.FileIndex > biggestIndex)
                                {
                                    biggestIndex = cacheItem.FileIndex;
                                }

                                FileSystem.Add(cacheItem.Key, fileCacheItem);
                            }
                        }

                        // If no entries are kept, numbering returns to 1.
                        NewFileIndex = biggestIndex + 1;

                        // Above roughly 1.93 billion, which is 90% of the int range, both tiers
                        // are wiped so that numbering restarts at 1 instead of overflowing.
                        if (NewFileIndex > Int32.MaxValue * 0.9)
                        {
                            ClearCache();
                            ResetFileSystem();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An unreadable or corrupt index empties both tiers instead of leaving partial
                // state.
                Logs.Critical("LoadFileSystemFromFile failed:" + e.Message, Constants.LOGGING_CHANNEL);

                ClearCache();
                ResetFileSystem();
            }
        }

        protected virtual void SaveFileSystemToFile()
        {
            List<FileCacheItem> serializedItems = new List<FileCacheItem>();

            lock (this)
            {
                // The snapshot is taken under the lock; pending items are left out because their
                // files do not exist yet.
                serializedItems.AddRange(FileSystem.Values.Where(item => item.IsWritten));
            }

            // Serialization runs away from the calling thread through TaskHelper, and an
            // IOException is logged.
            taskHelper.RunAction(() =>
            {
                try
                {
                    using (Stream stream = CreateWriteStream())
                    {
                        new DataContractSerializer(typeof (List<FileCacheItem>)).WriteObject(stream, serializedItems);
                    }
                }
                catch (IOException e)
                {
                    Logs.Critical("SaveFileSystemToFile failed:" + e.Message, Constants.LOGGING_CHANNEL);
                }
            });
        }

        /// <summary>
        /// Returns null if the Uri is already indexed and leaves the existing entry as it is.
        /// </summary>
        private FileCacheItem AddToFileSystem(Uri url, int version)
        {
            FileCacheItem newCacheItem = null;

            if (!FileSystem.ContainsKey(url))
            {
                newCacheItem = CreateNewCacheItem(url, version);
                FileSystem.Add(newCacheItem.Key, newCacheItem);
            }

            return newCacheItem;
        }

        private void CancelTimer()
        {
            workerThreadQueue.Cancel(OnSave);
        }

        private FileCacheItem CreateNewCacheItem(Uri url, int version)
        {
            FileCacheItem cacheItem = ObjectFactory.Create<FileCacheItem>();
            cacheItem.Initialize(url, version, false);
            cacheItem.FileIndex = NewFileIndex;
            NewFileIndex++;

            return cacheItem;
        }

        /// <summary>
        /// Counts whole days, truncated; for example, 36 hours after the baseline gives 1.
        /// </summary>
        private int GetDaysSinceBaseline(DateTime aDateTime)
        {
            return ((aDateTime - cacheExpirationTimeBaseline).Days);
        }

        private IDisposable GetFileItemData(FileCacheItem cacheItem)
        {
            try
            {
                return CacheDataFromFile(cacheItem.FileIndex);
            }
            catch (IOException e)
            {
                Logs.Critical("GetFileItemData failed:" + e.Message, Constants.LOGGING_CHANNEL);
                return null;
            }
        }

        /// <summary>
        /// Called under the lock from RequestItem; it can remove an index entry and delete its
        /// file.
        /// </summary>
        private FileCacheItem GetMainCacheItem(Uri url, int version)
        {
            if (FileSystem.ContainsKey(url))
            {
                FileCacheItem mainCacheItem = FileSystem[url];

                // A stored entry satisfies a request only if its version is at least the requested
                // one and its file still exists, or is still being downloaded. Otherwise both the
                // entry and the file are removed.
                if (mainCacheItem.Version >= version && (!mainCacheItem.IsWritten || DataExist(mainCacheItem.FileIndex)))
                {
                    return mainCacheItem;
                }
                FileSystem.Remove(url);
                DeleteCacheFile(mainCacheItem.FileIndex);
            }

            return null;
        }

        /// <summary>
        /// Timer handler on the worker queue; it cancels any other pending save, then takes a
        /// snapshot and writes the index.
        /// </summary>
        private void OnSave()
        {
            CancelTimer();
            SaveFileSystemToFile();
        }

        /// <summary>
        /// Cancels any pending OnSave before posting a new one, which restarts the 30-second wait.
        /// </summary>
        private void RefreshSaveTimer()
        {
            CancelTimer();
            workerThreadQueue.PostDelayed(OnSave, SAVE_DELAY_MS);
        }
    }
}
