namespace ZenroVik.Deployment
{
    /// <summary>
    /// Which package files the updater downloads and keeps up to date. A file whose flag is off is
    /// never downloaded and never counts against a package's status.
    /// </summary>
    public class PackageUpdaterParams
    {
        public bool UpdateAudioMix { get; set; }

        public bool UpdateVoiceMix { get; set; }

        public bool UpdateKml { get; set; }

        public bool UpdateLyrics { get; set; }

        public bool UpdateSongBg { get; set; }

        public bool UpdateSongIcon { get; set; }
    }
}
