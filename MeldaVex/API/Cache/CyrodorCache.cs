using System;
using System.Collections.Generic;
using Cyrodor.Threading.Core;
using Stingray.Logging.API;
using Stingray.Utils.API;

namespace MeldaVex.API.Cache
{
    /// <summary>
    /// In-memory cache keyed by Uri. A missing item is downloaded through the web client, at most
    /// MaxNbDownload at a time, turned into its object by DataConverter and kept; the least
    /// recently used items are dropped to stay within the number of items given to Initialize.
    /// </summary>
    public class CyrodorCache : ICyrodorCache
    {
        private const int DEFAULT_MAX_NB_DOWNLOAD = 4;

        /// <summary>
        /// Most recently used first.
        /// </summary>
        private readonly LinkedList<CachedItem> items = new LinkedList<CachedItem>();
        private readonly Dictionary<Uri, LinkedListNode<CachedItem>> itemIndex = new Dictionary<Uri, LinkedListNode<CachedItem>>();
        /// <summary>
        /// Running and waiting downloads; a second request for the same Uri joins the first.
        /// </summary>
        private readonly Dictionary<Uri, Download> downloads = new Dictionary<Uri, Download>();
        private readonly Queue<Download> waitingDownloads = new Queue<Download>();
        private int maxCachedSize;
        private int runningDownloads;
        private IUIThreadQueue uiThreadQueue;

        public DataConverterDelegate DataConverter { get; set; }

        public int MaxNbDownload { get; set; } = DEFAULT_MAX_NB_DOWNLOAD;

        public void AddItemToCache(Uri url, int version, IDisposable data)
        {
            lock (this)
            {
                RemoveItem(url);

                // A cache of size 0 keeps nothing.
                if (maxCachedSize <= 0)
                {
                    return;
                }

                while (items.Count >= maxCachedSize)
                {
                    RemoveItem(items.Last.Value.Url);
                }

                itemIndex[url] = items.AddFirst(new CachedItem { Url = url, Version = version, Data = data });
            }
        }

        /// <summary>
        /// On a hit the delegate is called at once, on the calling thread. An item satisfies the
        /// request only if its version is at least the requested one.
        /// </summary>
        public bool CallDelegateIfItemExist(Uri url, int version, CacheDelegate cacheDelegate)
        {
            IDisposable data;

            lock (this)
            {
                LinkedListNode<CachedItem> node;
                if (!itemIndex.TryGetValue(url, out node) || node.Value.Version < version)
                {
                    return false;
                }

                items.Remove(node);
                items.AddFirst(node);
                data = node.Value.Data;
            }

            cacheDelegate(data);
            return true;
        }

        /// <summary>
        /// Forgets every item; downloads in progress go on.
        /// </summary>
        public void ClearCache()
        {
            lock (this)
            {
                items.Clear();
                itemIndex.Clear();
            }
        }

        /// <summary>
        /// Downloaded items are delivered on the UI queue of these threads.
        /// </summary>
        public void Initialize(int maxCachedSize, IThreads threads)
        {
            this.maxCachedSize = maxCachedSize;
            uiThreadQueue = threads.Ui;
        }

        public void RemoveDelegate(CacheDelegate target)
        {
            lock (this)
            {
                foreach (Download download in downloads.Values)
                {
                    download.Delegates.Remove(target);
                }
            }
        }

        /// <summary>
        /// The delegate receives the item, or null when the download or the conversion failed;
        /// nothing is kept then, so the next request tries again.
        /// </summary>
        public void RequestItem(Uri url, int version, CacheDelegate cacheDelegate)
        {
            if (CallDelegateIfItemExist(url, version, cacheDelegate))
                return;

            Download download;

            lock (this)
            {
                if (downloads.TryGetValue(url, out download))
                {
                    download.Delegates.Add(cacheDelegate);
                    download.Version = Math.Max(download.Version, version);
                    return;
                }

                download = new Download { Url = url, Version = version };
                download.Delegates.Add(cacheDelegate);
                downloads.Add(url, download);

                if (runningDownloads >= MaxNbDownload)
                {
                    waitingDownloads.Enqueue(download);
                    return;
                }
                runningDownloads++;
            }

            StartDownload(download);
        }

        /// <summary>
        /// Checks that the index matches the items and that they stay within the limit.
        /// </summary>
        internal void TestCache()
        {
            lock (this)
            {
                if (itemIndex.Count != items.Count || items.Count > Math.Max(maxCachedSize, 0))
                {
                    throw new InvalidOperationException("CyrodorCache is inconsistent: " + items.Count + " items, " + itemIndex.Count + " indexed");
                }
            }
        }

        private IDisposable ConvertData(Download download, byte[] bytes)
        {
            try
            {
                return DataConverter(bytes);
            }
            catch (Exception e)
            {
                Logs.Error("Converting " + download.Url + " failed: " + e.Message, Constants.LOGGING_CHANNEL);
                return null;
            }
        }

        private void OnDownloadDone(Download download, IDisposable data)
        {
            Download next = null;
            CacheDelegate[] delegates;

            lock (this)
            {
                downloads.Remove(download.Url);
                if (data != null)
                {
                    AddItemToCache(download.Url, download.Version, data);
                }
                delegates = download.Delegates.ToArray();

                if (waitingDownloads.Count > 0)
                {
                    next = waitingDownloads.Dequeue();
                }
                else
                {
                    runningDownloads--;
                }
            }

            if (next != null)
            {
                StartDownload(next);
            }

            uiThreadQueue.Post(() =>
            {
                foreach (CacheDelegate cacheDelegate in delegates)
                {
                    cacheDelegate(data);
                }
            });
        }

        private void RemoveItem(Uri url)
        {
            LinkedListNode<CachedItem> node;
            if (itemIndex.TryGetValue(url, out node))
            {
                items.Remove(node);
                itemIndex.Remove(url);
            }
        }

        private void StartDownload(Download download)
        {
            IWebClient webClient = NetworkFactory.CreateWebClient();
            webClient.Method = WebClientMethod.Get;
            webClient.Uri = download.Url;
            webClient.Synchronous = false;

            Promise<IWebResponse, StingrayVoid> promise = webClient.GetResponse();
            promise.OnThen += async response =>
            {
                byte[] bytes = await response.ReadAsByteArrayAsync();
                response.Dispose();
                OnDownloadDone(download, ConvertData(download, bytes));
            };
            promise.OnOtherwise += _ => OnDownloadDone(download, null);
        }

        private class CachedItem
        {
            public Uri Url;
            public int Version;
            public IDisposable Data;
        }

        private class Download
        {
            public Uri Url;
            public int Version;
            public readonly List<CacheDelegate> Delegates = new List<CacheDelegate>();
        }
    }
}
