/*
 * Callback and interface contracts for Uri-keyed, versioned caches that convert raw bytes into
 * disposable items.
 */
using Stingray.Utils.API;
using System;

namespace MeldaVex.API.Cache
{
    public delegate IDisposable DataConverterDelegate(byte[] data);

    public delegate void CacheDelegate(object data);

    public interface ICyrodorCache
    {
        void ClearCache();
        void RemoveDelegate(CacheDelegate target);
        void RequestItem(Uri url, int version, CacheDelegate cacheDelegate);
    }
}
