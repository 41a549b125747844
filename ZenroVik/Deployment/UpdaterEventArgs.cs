using System;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// Updater event with no data
    /// </summary>
    public class UpdaterEventArgs : EventArgs
    {
    }

    /// <summary>
    /// End of a check for update
    /// </summary>
    public class CheckForUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// True when a package must be downloaded or removed
        /// </summary>
        public bool UpdateNeeded { get; set; }
    }

    /// <summary>
    /// Updater error
    /// </summary>
    public class UpdaterErrorEventArgs : EventArgs
    {
        public UpdaterErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// Event about one package. Handlers may set Skip or Cancel; the updater reads them back once
    /// the event returns.
    /// </summary>
    public class UpdaterPackageEventArgs : EventArgs
    {
        public UpdaterPackageEventArgs(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Cancels the package's download
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Package key
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Leaves the package as it is: not downloaded, or not removed
        /// </summary>
        public bool Skip { get; set; }
    }

    /// <summary>
    /// Download progress of the current package
    /// </summary>
    public class UpdaterPackageUpdateProgressEventArgs : EventArgs
    {
        public UpdaterPackageUpdateProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        /// <summary>
        /// Bytes received over bytes expected for all the package's files, from 0 to 100
        /// </summary>
        public int ProgressPercentage { get; private set; }
    }
}
