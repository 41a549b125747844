using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Cyrodor.UI.Android.API.Utils;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Android.API.Caches
{
    /// <summary>
    /// Disk image cache in the application's cache directory: one folder per file system name,
    /// holding the index ("listing") and each image as a PNG file named by its file number.
    /// </summary>
    public class StingrayAndroidImageFileCache : CyrodorFileSystemCache
    {
        private readonly Context context;
        private string cachePath;

        public StingrayAndroidImageFileCache(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// A file that does not decode to an image gives null, which makes the cache fetch the item
        /// again.
        /// </summary>
        protected override IDisposable CacheDataFromFile(int fileIndex)
        {
            using (var stream = Files.GetReadFileStream(GetCacheFilePath(fileIndex)))
            {
                return stream == null ? null : BitmapFactory.DecodeStream(stream);
            }
        }

        /// <summary>
        /// Only bitmaps are written; any other data reports a failed write.
        /// </summary>
        protected override bool CacheDataToFile(object data, int fileIndex)
        {
            var bitmap = data as Bitmap;
            if (bitmap == null)
            {
                return false;
            }

            using (var stream = Files.GetWriteFileStream(GetCacheFilePath(fileIndex)))
            {
                return bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            }
        }

        protected override void CleanDirectory()
        {
            foreach (var file in Directory.GetFiles(cachePath))
            {
                File.Delete(file);
            }
        }

        protected override Stream CreateReadStream()
        {
            return Files.GetReadFileStream(System.IO.Path.Combine(cachePath, LISTING_NAME));
        }

        protected override Stream CreateWriteStream()
        {
            return Files.GetWriteFileStream(System.IO.Path.Combine(cachePath, LISTING_NAME));
        }

        protected override bool DataExist(int fileIndex)
        {
            return File.Exists(GetCacheFilePath(fileIndex));
        }

        protected override void DeleteCacheFile(int fileIndex)
        {
            File.Delete(GetCacheFilePath(fileIndex));
        }

        protected override void InitializeCachePath()
        {
            cachePath = System.IO.Path.Combine(context.CacheDir.AbsolutePath, FileSystemName);
            Directory.CreateDirectory(cachePath);
        }

        private string GetCacheFilePath(int fileIndex)
        {
            return System.IO.Path.Combine(cachePath, CACHE_FILE_NAME + fileIndex);
        }
    }
}
