using System;
using Cyrodor.FileSystem;
using Cyrodor.Threading.Core;
using Stingray.Utils.API;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// The loading half of PackageUpdater, without the web: loads the package and category status
    /// files and answers from them. Used by an app whose songs all ship with it.
    /// </summary>
    public sealed class SimplePackageManager
    {
        private readonly FileInfo categoryPackageStatus;
        private readonly IFileSystem fileSystem;
        private readonly FileInfo packageStatus;
        readonly PackageCategoryManagerCollection packageCategoryManagerCollection = ObjectFactory.Create<PackageCategoryManagerCollection>();
        readonly PackageManagerCollection packageManager = ObjectFactory.Create<PackageManagerCollection>();

        public SimplePackageManager(IFileSystem fileSystem, FileInfo packageStatus, FileInfo categoryPackageStatus, IThreads threads)
        {
            if (fileSystem == null)
                throw new ArgumentNullException("fileSystem");
            if (packageStatus == null)
                throw new ArgumentNullException("packageStatus");
            if (categoryPackageStatus == null)
                throw new ArgumentNullException("categoryPackageStatus");
            if (threads == null)
                throw new ArgumentNullException("threads");
            this.fileSystem = fileSystem;
            this.packageStatus = packageStatus;
            this.categoryPackageStatus = categoryPackageStatus;

            this.packageCategoryManagerCollection.PkgManager = this.packageManager;

            this.packageManager.Threads = threads;
        }

        /// <summary>
        /// True once SetIsUnlockStateAllPackages(true) has run; the packages' own unlock states,
        /// as loaded, do not count.
        /// </summary>
        public bool IsAppUnlocked { get; private set; }

        public PackageCategoryManagerCollection PackageCategoryManagerCollection
        {
            get { return packageCategoryManagerCollection; }
        }

        public PackageManagerCollection PackageManager
        {
            get { return packageManager; }
        }

        /// <summary>
        /// Loads the packages, then the categories that list them. False when a status file cannot
        /// be read; that file is then deleted.
        /// </summary>
        public bool Load()
        {
            packageManager.Clear();
            packageCategoryManagerCollection.Clear();

            return PackageUpdater.LoadManager(fileSystem, packageManager, packageStatus)
                && PackageUpdater.LoadManager(fileSystem, packageCategoryManagerCollection, categoryPackageStatus);
        }

        /// <summary>
        /// Locks or unlocks every package and the app with them. Nothing is saved.
        /// </summary>
        public void SetIsUnlockStateAllPackages(bool unlock)
        {
            IsAppUnlocked = unlock;
            foreach (Package package in PackageManager)
                package.IsUnlocked = unlock;
        }
    }
}
