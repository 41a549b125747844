using System;
using System.Collections.Generic;
using System.Linq;
using Cyrodor.FileSystem;
using Cyrodor.Threading.Core;
using ZenroVik.Network.DataSources;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// The song packages by key, saved as a Root of PackageDs (the package status file).
    /// </summary>
    public class PackageManagerCollection : ManagerBaseCollection<Package>
    {
        /// <summary>
        /// Threads handed to the packages built on load
        /// </summary>
        public IThreads Threads { private get; set; }

        /// <summary>
        /// Serialization type
        /// </summary>
        protected override Type SerializationType
        {
            get { return typeof (Root<PackageDs>); }
        }

        /// <summary>
        /// Package of the given key, or null when there is none
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Package GetPackageFromKey(string key)
        {
            Package package;
            TryGetValue(key, out package);
            return package;
        }

        /// <summary>
        /// The category's packages by weight, lowest first; a null category has none.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public IEnumerable<Package> GetPackagesFromCategory(Category<Package> category)
        {
            if (category == null)
            {
                return Enumerable.Empty<Package>();
            }
            // OrderBy is stable, so equal weights keep the category's order.
            return category.Items.OrderBy(package => package.Weight).ToList();
        }

        /// <summary>
        /// Deserialization method
        /// </summary>
        /// <param name="fileSystem"></param>
        /// <param name="rootValue"></param>
        /// <returns></returns>
        protected override Package[] GetDeserializedItems(IFileSystem fileSystem, object rootValue)
        {
            PackageDs[] items = ((Root<PackageDs>) rootValue).Items;
            if (items == null)
            {
                return null;
            }
            return items.Select(item => new Package(Threads, item.Key, item.Weight, item.Title, item.Year, item.SongKey,
                item.DurationSeconds, item.ArtistName, GetFileInfo(fileSystem, item.AudioMix),
                GetFileInfo(fileSystem, item.VoiceMix), GetFileInfo(fileSystem, item.Background),
                GetFileInfo(fileSystem, item.Icon), GetFileInfo(fileSystem, item.Kml), GetFileInfo(fileSystem, item.Lyrics))
            {
                Status = item.Status,
                IsUnlocked = item.IsUnlocked
            }).ToArray();
        }

        /// <summary>
        /// Serialize method
        /// </summary>
        /// <returns></returns>
        protected override object GetObjectToSerialize()
        {
            return new Root<PackageDs>
            {
                Items = Items.Values.Select(package => new PackageDs
                {
                    ArtistName = package.ArtistName,
                    AudioMix = GetFileInfoDs(package.AudioMix),
                    Background = GetFileInfoDs(package.Background),
                    DurationSeconds = package.DurationSeconds,
                    Icon = GetFileInfoDs(package.Icon),
                    IsUnlocked = package.IsUnlocked,
                    Key = package.Key,
                    Kml = GetFileInfoDs(package.Kml),
                    Lyrics = GetFileInfoDs(package.Lyrics),
                    SongKey = package.SongKey,
                    Status = package.Status,
                    Title = package.PackageTitle,
                    VoiceMix = GetFileInfoDs(package.VoiceMix),
                    Weight = package.Weight,
                    Year = package.Year
                }).ToArray()
            };
        }

        /// <summary>
        /// The file system's own entry when it lists the file, so a file shipped in the apk keeps
        /// its source; otherwise a local file at that place, which does not exist yet.
        /// </summary>
        private static FileInfo GetFileInfo(IFileSystem fileSystem, FileInfoDs fileInfoDs)
        {
            if (fileInfoDs == null)
            {
                return null;
            }
            return fileSystem.GetFile(fileInfoDs.Path, fileInfoDs.Name) ?? fileSystem.GetLocalFile(fileInfoDs.Path, fileInfoDs.Name);
        }

        private static FileInfoDs GetFileInfoDs(FileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return null;
            }
            return new FileInfoDs
            {
                Name = fileInfo.Name,
                Path = fileInfo.Path
            };
        }
    }
}
