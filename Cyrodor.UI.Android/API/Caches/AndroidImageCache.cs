using System;
using System.IO;
using Android.Graphics;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Android.API.Caches
{
    /// <summary>
    /// In-memory image cache: downloaded bytes are decoded into bitmaps, and bytes that are not an
    /// image give null, so nothing is kept and the request reports a failure.
    /// </summary>
    public class AndroidImageCache : CyrodorCache
    {
        public AndroidImageCache()
        {
            DataConverter = DecodeBitmap;
        }

        private static IDisposable DecodeBitmap(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return BitmapFactory.DecodeStream(stream);
            }
        }
    }
}
