namespace ZenroVik.Deployment
{
    /// <summary>
    /// Which of a package's files a FileInfo stands for.
    /// </summary>
    public enum FileInfoType
    {
        AudioMix,
        VoiceMix,
        Background,
        Icon,
        Kml,
        Lyrics
    }
}
