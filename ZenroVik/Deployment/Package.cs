using Cyrodor.FileSystem;
using Cyrodor.Threading.Core;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// A song package: its catalogue data, its files and its state. Persisted as PackageDs.
    /// </summary>
    public class Package : IKeyable
    {
        /// <summary>
        /// Constructor. The threads of the app the package is loaded in are taken, but nothing in
        /// the package uses them.
        /// </summary>
        public Package(IThreads threads, string key, int weight, string packageTitle, int year, string songKey,
            int durationSeconds, string artistName, FileInfo audioMix, FileInfo voiceMix, FileInfo background,
            FileInfo icon, FileInfo kml, FileInfo lyrics)
        {
            Key = key;
            Weight = weight;
            PackageTitle = packageTitle;
            Year = year;
            SongKey = songKey;
            DurationSeconds = durationSeconds;
            ArtistName = artistName;
            AudioMix = audioMix;
            VoiceMix = voiceMix;
            Background = background;
            Icon = icon;
            Kml = kml;
            Lyrics = lyrics;
        }

        /// <summary>
        /// Artists as displayed, e.g. "A, B feat. C"
        /// </summary>
        public string ArtistName { get; private set; }

        /// <summary>
        /// Song with its music only (A mix); null when the package has none
        /// </summary>
        public FileInfo AudioMix { get; private set; }

        public FileInfo Background { get; private set; }

        public int DurationSeconds { get; private set; }

        public FileInfo Icon { get; private set; }

        public bool IsUnlocked { get; set; }

        /// <summary>
        /// Song id
        /// </summary>
        public string Key { get; private set; }

        public FileInfo Kml { get; private set; }

        public FileInfo Lyrics { get; private set; }

        public string PackageTitle { get; private set; }

        /// <summary>
        /// Musical key, e.g. "Bb"
        /// </summary>
        public string SongKey { get; private set; }

        public PackageStatus Status { get; set; }

        /// <summary>
        /// Song with its lead voice (C mix)
        /// </summary>
        public FileInfo VoiceMix { get; private set; }

        /// <summary>
        /// Sort order within a category, lowest first
        /// </summary>
        public int Weight { get; private set; }

        /// <summary>
        /// 0 when unknown
        /// </summary>
        public int Year { get; private set; }

        /// <summary>
        /// Points the given file of the package at another FileInfo.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="type"></param>
        public void UpdateFileInfo(FileInfo fileInfo, FileInfoType type)
        {
            switch (type)
            {
                case FileInfoType.AudioMix:
                    AudioMix = fileInfo;
                    break;
                case FileInfoType.VoiceMix:
                    VoiceMix = fileInfo;
                    break;
                case FileInfoType.Background:
                    Background = fileInfo;
                    break;
                case FileInfoType.Icon:
                    Icon = fileInfo;
                    break;
                case FileInfoType.Kml:
                    Kml = fileInfo;
                    break;
                case FileInfoType.Lyrics:
                    Lyrics = fileInfo;
                    break;
            }
        }
    }
}
