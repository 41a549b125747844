using System.IO;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Files.
    /// </summary>
    public static class Files
    {
        /// <summary>
        /// Gets the read file stream.
        /// </summary>
        /// <returns>The read file stream.</returns>
        /// <param name="path">Path.</param>
        public static FileStream GetReadFileStream(string path)
        {
            // A missing file yields null instead of an exception, so callers must check.
            if (!File.Exists(path))
            {
                return null;
            }

            return File.OpenRead(path);
        }

        /// <summary>
        /// Gets the write file stream.
        /// </summary>
        /// <returns>The write file stream.</returns>
        /// <param name="path">Path.</param>
        public static FileStream GetWriteFileStream(string path)
        {
            if(File.Exists(path))
            {
                // Existing content is truncated first. OpenWrite alone writes from the start and
                // would leave old trailing bytes.
                File.WriteAllText(path, string.Empty);
                return File.OpenWrite(path);
            }

            // A file that does not exist is created here.
            return File.Create(path);
        }
    }
}
