namespace ZenroVik.Deployment
{
    /// <summary>
    /// State of a package's files. Stored by member name in the package status file, so members
    /// must not be renamed.
    /// </summary>
    public enum PackageStatus
    {
        /// <summary>
        /// Every file the updater params ask for is present.
        /// </summary>
        OK,
        /// <summary>
        /// Listed, but some files are missing (a locked song only has its icon).
        /// </summary>
        Preview,
        Downloading,
        /// <summary>
        /// No longer listed by the server, or files missing while an update runs.
        /// </summary>
        Deleting,
        /// <summary>
        /// The last download of the package failed or was cancelled.
        /// </summary>
        Error
    }
}
