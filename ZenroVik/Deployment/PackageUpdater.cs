/*
 * Keeps a local catalogue of song packages in step with a server bundle. It fetches the bundle
 * XML, compares each song's media links with the files on disk, and then downloads missing or
 * newer files one at a time. CheckForUpdate gets the bundle address through the supplied promise,
 * downloads and parses the XML, and reports whether anything must change. StartUpdatingPackages
 * reparses the stored XML, drops packages the server no longer lists, and works through a queue of
 * packages, each holding a list of files, writing each download to a temporary file and moving the
 * files into place once the whole package has arrived. The public entry points throw unless
 * CurrentState is NonBusy, and changing that state recomputes each package's status from its local
 * files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Cyrodor.FileSystem;
using FileInfo = Cyrodor.FileSystem.FileInfo;
using Stingray.Logging.API;
using Cyrodor.Threading.Core;
using Stingray.Utils.API;
using ZenroVik.Network;
using ZenroVik.Network.DataSources;

namespace ZenroVik.Deployment
{
    /// <summary>
    /// Runs a single update pipeline whose progress lives in the current package, file and state
    /// fields, so only one check or update can be in flight per instance.
    /// </summary>
    public sealed class PackageUpdater
    {
        /// <summary>
        /// Status file that holds the category list; it is loaded by Load and rewritten at the end
        /// of every GetUpdates pass.
        /// </summary>
        private readonly FileInfo categoryPackageStatus;
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// Produces the bundle address asynchronously; it is invoked once per CheckForUpdate and
        /// once more on the retry.
        /// </summary>
        private readonly Func<Promise<Uri, StingrayVoid>> getEncryptedBundleUri;
        /// <summary>
        /// Status file that holds the package list; it is saved after each pass and after every
        /// package outcome.
        /// </summary>
        private readonly FileInfo packageStatus;
        private readonly IWebRequestAsync webRequest;
        /// <summary>
        /// File being downloaded right now; the progress and completion handlers write into it.
        /// </summary>
        private FileItem currentFileItem;
        /// <summary>
        /// Package being downloaded; it is set only when a package starts downloading and is never
        /// reset, so it keeps pointing at the last package after the queue ends.
        /// </summary>
        private PackageItem currentPackageItem;
        /// <summary>
        /// Raw bundle XML from the last successful check; StartUpdate parses it again instead of
        /// downloading it a second time.
        /// </summary>
        private string currentResult;
        private PackageUpdaterState currentState;
        private IThreads threads;
        readonly PackageCategoryManagerCollection packageCategoryManagerCollection = ObjectFactory.Create<PackageCategoryManagerCollection>();
        readonly PackageManagerCollection packageManager = ObjectFactory.Create<PackageManagerCollection>();
        /// <summary>
        /// Queue of packages still to download, consumed from the front by DownloadPackage and
        /// replaced wholesale by UpdatePackages.
        /// </summary>
        private List<PackageItem> currentItemsToDownload = ObjectFactory.Create<List<PackageItem>>();

        /// <summary>
        /// Every argument is required and is checked for null before any field is set; the package
        /// manager is shared with the category collection and gets the thread service.
        /// </summary>
        public PackageUpdater(IFileSystem fileSystem, IWebRequestAsync webRequest, PackageUpdaterParams updaterParams,
            Func<Promise<Uri, StingrayVoid>> getEncryptedBundleUriFunction,
            FileInfo packageStatus, FileInfo categoryPackageStatus, IThreads threads)
        {
            if (fileSystem == null)
                throw new ArgumentNullException("fileSystem");
            if (webRequest == null)
                throw new ArgumentNullException("webRequest");
            if (updaterParams == null)
                throw new ArgumentNullException("updaterParams");
            if (getEncryptedBundleUriFunction == null)
                throw new ArgumentNullException("getEncryptedBundleUriFunction");
            if (packageStatus == null)
                throw new ArgumentNullException("packageStatus");
            if (categoryPackageStatus == null)
                throw new ArgumentNullException("categoryPackageStatus");
            if (threads == null)
                throw new ArgumentNullException("threads");
            this.threads = threads;
            this.fileSystem = fileSystem;
            this.webRequest = webRequest;
            Params = updaterParams;
            this.getEncryptedBundleUri = getEncryptedBundleUriFunction;
            this.packageStatus = packageStatus;
            this.categoryPackageStatus = categoryPackageStatus;

            // The category collection holds packages by reference through this manager, so it must
            // be wired before anything is loaded.
            this.packageCategoryManagerCollection.PkgManager = this.packageManager;

            this.packageManager.Threads = this.threads;
            // Raises three log categories to Debug for every instance, which affects logging
            // process-wide rather than per updater.
            Logs.SetLevel(Level.Debug, "PackageUpdater");
            Logs.SetLevel(Level.Debug, "meldavex");
            Logs.SetLevel(Level.Debug, "WebRequestAsyncAndroid");
        }

        /// <summary>
        /// Sums received over total bytes across the current package's files; it is 0 until the
        /// first package starts downloading.
        /// </summary>
        public int CurrentPackageDownloadPercentage
        {
            get
            {
                if (currentPackageItem == null)
                    return 0;
                return currentPackageItem.GetDownloadPercentage();
            }
        }

        public PackageUpdaterState CurrentState
        {
            get { return currentState; }
            // The log line runs before the equality check, so setting the same state still logs
            // but skips the recompute.
            private set
            {
                Logs.Debug("Setting the current state : " + currentState + ", to the value : " + value, "PackageUpdater");
                if (currentState == value) return;
                currentState = value;
                // Entering NonBusy re-derives statuses with willUpdate false (missing files give
                // Preview); entering IsUpdatingPackages uses true (missing files give Deleting).
                // Other states leave statuses alone.
                if (currentState == PackageUpdaterState.NonBusy || currentState == PackageUpdaterState.IsUpdatingPackages)
                {
                    foreach (Package package in PackageManager)
                    {
                        PackageStatus packageStatus = AreUpdaterParamsFulfilled(package,
                            currentState == PackageUpdaterState.IsUpdatingPackages);
                        UpdatePackageStatus(package, packageStatus);
                    }
                }
            }
        }

        /// <summary>
        /// When true, every server song is treated as unlocked, whatever its own unlock flag says.
        /// </summary>
        public bool IsAppUnlocked { get; set; }

        public PackageCategoryManagerCollection PackageCategoryManagerCollection
        {
            get { return packageCategoryManagerCollection; }
        }

        public PackageManagerCollection PackageManager
        {
            get { return packageManager; }
        }

        public PackageUpdaterParams Params { get; set; }
        

        /// <summary>
        /// Only starts the request; the answer arrives later through OnDownloadStringCompleted or
        /// OnDownloadStringFailed.
        /// </summary>
        public void CheckForUpdate()
        {
            if (CurrentState != PackageUpdaterState.NonBusy)
                throw new InvalidOperationException("The Package Updater is already started.");
            Logs.Debug("CheckForUpdate started.", "PackageUpdater");
            CurrentState = PackageUpdaterState.IsCheckingForUpdates;

            // Removing before adding keeps exactly one subscription even when an earlier check
            // left its handler attached.
            webRequest.DownloadStringCompleted -= this.OnDownloadStringCompleted;
            webRequest.DownloadStringCompleted += this.OnDownloadStringCompleted;
            webRequest.DownloadStringFailed -= this.OnDownloadStringFailed;
            webRequest.DownloadStringFailed += this.OnDownloadStringFailed;

            Promise<Uri, StingrayVoid> bundleRequestPromise = getEncryptedBundleUri.Invoke();
            bundleRequestPromise.OnThen += uri => webRequest.DownloadString(uri);

            // A failed address request gets one retry after a one-second timer; if that also
            // fails, UpdateDownloadError is raised first and then UpdateInitializationError, which
            // also returns the state to NonBusy.
            bundleRequestPromise.OnOtherwise += @void =>
            {
                Logs.Debug("First bundle request failed, trying a second time.", "PackageUpdater");
                ITimer retryTimer = ObjectFactory.CreateAbstract<ITimer>();
                retryTimer.Interval = TimeSpan.FromSeconds(1);
                retryTimer.Elapsed += (sender, args) =>
                {
                    Promise<Uri, StingrayVoid> secondBundleRequestPromise = getEncryptedBundleUri.Invoke();
                    secondBundleRequestPromise.OnThen += uri => webRequest.DownloadString(uri);
                    secondBundleRequestPromise.OnOtherwise += void2 =>
                    {
                        Logs.Debug("Second bundle request failed, cancelling.", "PackageUpdater");
                        if (UpdateDownloadError != null)
                        {
                            UpdateDownloadError.Invoke(this,
                                new UpdaterErrorEventArgs(new InvalidOperationException(
                                    "Unable to get the ServerTime, network or wifi problem.")));
                        }
                        OnInitializationError(new InvalidOperationException(
                            "Could not get the server time even after one retry."));
                    };
                };
                retryTimer.Start (false);
            };
        }

        /// <summary>
        /// Skip and Cancel flags set by handlers on the per-package args are read back by
        /// DownloadPackage and UpdatePackages, so handlers can change the pipeline's course.
        /// </summary>
        public event EventHandler<CheckForUpdateEventArgs> CheckForUpdateCompleted;
        public event EventHandler<UpdaterPackageEventArgs> PackageUpdateBegin;
        public event EventHandler<UpdaterPackageEventArgs> PackageUpdateCanceled;
        public event EventHandler<UpdaterPackageEventArgs> PackageUpdateCompleted;
        public event EventHandler<UpdaterPackageUpdateProgressEventArgs> PackageUpdateProgress;
        public event EventHandler<UpdaterPackageEventArgs> PackageUpdateRemoved;
        public event EventHandler<UpdaterEventArgs> UpdateAvailable;
        public event EventHandler<UpdaterEventArgs> UpdateBegin;
        public event EventHandler<UpdaterEventArgs> UpdateCanceled;
        public event EventHandler<UpdaterEventArgs> UpdateCompleted;
        public event EventHandler<UpdaterErrorEventArgs> UpdateDownloadError;
        public event EventHandler<UpdaterErrorEventArgs> UpdateInitializationError;

        /// <summary>
        /// Compares raw ticks, so the server date counts as newer only when it is strictly later;
        /// equal stamps mean no download.
        /// </summary>
        private static bool IsTimeStampNewer(SongDataDs serverSongData, DateTime localFileLastModifiedDate)
        {
            return serverSongData.LastModifiedDate.Ticks > localFileLastModifiedDate.Ticks;
        }

        /// <summary>
        /// Rebuilds both collections from their status files: the package list first, then the
        /// categories, and it stops at the first failure. Either way the state returns to NonBusy,
        /// which recomputes every package's status from its files.
        /// </summary>
        public bool Load()
        {
            if (CurrentState != PackageUpdaterState.NonBusy)
                throw new InvalidOperationException("The Package Updater is already started.");
            CurrentState = PackageUpdaterState.IsLoadingItself;

            // Both collections are cleared first, so a failed load leaves them empty or partly
            // filled rather than holding stale entries.
            packageManager.Clear();
            packageCategoryManagerCollection.Clear();
			
            if (!LoadManager(fileSystem, packageManager, packageStatus))
            {
                CurrentState = PackageUpdaterState.NonBusy;
                return false;
            }
            if (!LoadManager(fileSystem, packageCategoryManagerCollection, categoryPackageStatus))
            {
                CurrentState = PackageUpdaterState.NonBusy;
                return false;
            }
            CurrentState = PackageUpdaterState.NonBusy;
            return true;
        }

        /// <summary>
        /// Deserializes the bundle XML into ResultDs; malformed input throws from XmlSerializer,
        /// and each caller catches this and reports it as an initialization error.
        /// </summary>
        private static ResultDs ParseResult(string result)
        {
            XmlSerializer serializer = new XmlSerializer(typeof (ResultDs));
            ResultDs resultDs;
            using (StringReader stringReader = new StringReader(result))
            {
                resultDs = (ResultDs) serializer.Deserialize(stringReader);
            }
            return resultDs;
        }

        /// <summary>
        /// Sets the flag only and queues nothing; the next GetUpdates pass overwrites it from
        /// IsAppUnlocked and each song's unlock value.
        /// </summary>
        public void SetIsUnlockStateAllPackages(bool unlock)
        {
            foreach (Package package in PackageManager)
                package.IsUnlocked = unlock;
        }

        /// <summary>
        /// Entering IsUpdatingPackages recomputes statuses first, so packages with missing files
        /// show Deleting before UpdateBegin fires.
        /// </summary>
        public void StartUpdatingPackages()
        {
            if (CurrentState != PackageUpdaterState.NonBusy)
                throw new InvalidOperationException("The Package Updater is already started.");
            Logs.Debug("StartUpdatingPackages started.", "PackageUpdater");
            CurrentState = PackageUpdaterState.IsUpdatingPackages;
            if (UpdateBegin != null)
            {
                UpdateBegin.Invoke(this, new UpdaterEventArgs());
            }
            // Works from the XML kept by the last CheckForUpdate; without one it goes straight to
            // the existing queue.
            StartUpdate();
        }

        private static void UpdatePackageStatus(Package package, PackageStatus status)
        {
            package.Status = status;
        }

        /// <summary>
        /// Each of these thin wrappers ties one media kind to its fixed local file name and to the
        /// updater flag that enables it.
        /// </summary>
        private void AddAMixToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.AudioMix, packageItem, "trackAMix.mp3", Params.UpdateAudioMix, FileInfoType.AudioMix);
        }

        private void AddBackgroundToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.Background, packageItem, "bg.jpg", Params.UpdateSongBg, FileInfoType.Background);
        }

        private void AddCMixToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.VoiceMix, packageItem, "trackCMix.mp3", Params.UpdateVoiceMix, FileInfoType.VoiceMix);
        }

        /// <summary>
        /// Queues one file only when the server entry exists, the matching updater flag is on, and
        /// the local file is missing, absent from disk or older than the server's date. For
        /// example, a local icon modified a day before the server date is queued, while one with
        /// the same date is not.
        /// </summary>
        private void AddFileInfoToDownloadQueueIfNeeded(SongDataDs songData, Package package, FileInfo fileToCreate, PackageItem packageItem, string packageFileName, bool updateParam, FileInfoType type)
        {
            bool fileNeedToBeCreated = fileToCreate == null;
            if (songData != null && updateParam)
            {
                if (fileNeedToBeCreated || !fileToCreate.Exists || IsTimeStampNewer(songData, fileToCreate.LastModified))
                {
                    // A package without a file reference gets one under "/songs/{id}" with the
                    // fixed name, and the package is told about it so later status checks see it.
                    FileInfo packageFile = fileToCreate ?? fileSystem.GetLocalFile("/songs/" + packageItem.Id, packageFileName);
                    package.UpdateFileInfo( packageFile , type);
                    FileItem updateFileData = new FileItem
                    {
                        Uri = new Uri(songData.Url),
                        Filename = packageFile,
                        TempFilename = fileSystem.GetTempFile("/songs/" + packageItem.Id, packageFileName),
                        BytesTotal = int.Parse(songData.SizeInBytes, CultureInfo.InvariantCulture)
                    };
                    // The temp file is stamped with the server date and expected size before any
                    // bytes arrive; these are the values the moved file later carries.
                    updateFileData.TempFilename.SetLastModified(songData.LastModifiedDate);
                    updateFileData.TempFilename.Size = updateFileData.BytesTotal;
                    packageItem.FilesToDownload.Add(updateFileData);
                }
            }
        }

        private void AddIconToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.Icon, packageItem, "icon.png", Params.UpdateSongIcon, FileInfoType.Icon);
        }

        private void AddKmlToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.Kml, packageItem, "track.kml", Params.UpdateKml, FileInfoType.Kml);
        }

        private void AddLyricsToDownloadQueueIfNeeded(SongDataDs songData, Package package, PackageItem packageItem)
        {
            AddFileInfoToDownloadQueueIfNeeded(songData, package, package.Lyrics, packageItem, "lyrics.txt", Params.UpdateLyrics, FileInfoType.Lyrics);
        }

        /// <summary>
        /// Only unlocked packages get their mixes, map, lyrics and background; the icon is
        /// considered for every package, so locked songs can still show one. Links are matched by
        /// exact name, data entries by a case-insensitive prefix.
        /// </summary>
        private void AddPackageFilesToDownloadQueueIfNeeded(SongDs song, Package package, PackageItem packageItem)
        {
            package.IsUnlocked = IsAppUnlocked || song.Unlock == "1";
            if (package.IsUnlocked)
            {
                AddAMixToDownloadQueueIfNeeded(song.Metadata.Links.FirstOrDefault(l => l.Name == "aMix"), package, packageItem);
                AddCMixToDownloadQueueIfNeeded(song.Metadata.Links.FirstOrDefault(l => l.Name == "cMix"), package, packageItem);
                AddKmlToDownloadQueueIfNeeded(song.Metadata.Links.FirstOrDefault(l => l.Name == "kml"), package, packageItem);
                AddLyricsToDownloadQueueIfNeeded(song.Metadata.Links.FirstOrDefault(l => l.Name == "lyrics"), package, packageItem);
                AddBackgroundToDownloadQueueIfNeeded(song.Metadata.Data.FirstOrDefault(l => l.Name.StartsWith("SONG_BG", StringComparison.OrdinalIgnoreCase)), package, packageItem);
            }
            AddIconToDownloadQueueIfNeeded(song.Metadata.Data.FirstOrDefault(l => l.Name.StartsWith("SONG_ICON", StringComparison.OrdinalIgnoreCase)), package, packageItem);
        }

        /// <summary>
        /// Looks the package up by key and defers to the overload below; the id must be a known
        /// key.
        /// </summary>
        private PackageStatus AreUpdaterParamsFulfilled(string id, bool willUpdate)
        {
            Package package = PackageManager.GetPackageFromKey(id);
            return AreUpdaterParamsFulfilled(package, willUpdate);
        }

        private PackageStatus AreUpdaterParamsFulfilled(Package package, bool willUpdate)
        {
            // The same missing local file gives Deleting while an update is running and Preview
            // otherwise. Files the params do not ask for never count against a package.
            PackageStatus outOfDateStatus = willUpdate ? PackageStatus.Deleting : PackageStatus.Preview;

            // The checks run in order and the first missing file wins, but all of them return the
            // same status, so the order does not change the result.
            if (Params.UpdateAudioMix && (package.AudioMix == null || !package.AudioMix.Exists))
                return outOfDateStatus;
            if (Params.UpdateKml && (package.Kml == null || !package.Kml.Exists))
                return outOfDateStatus;
            if (Params.UpdateLyrics && (package.Lyrics == null || !package.Lyrics.Exists))
                return outOfDateStatus;
            if (Params.UpdateSongBg && (package.Background == null || !package.Background.Exists))
                return outOfDateStatus;
            if (Params.UpdateSongIcon && (package.Icon == null || !package.Icon.Exists))
                return outOfDateStatus;
            if (Params.UpdateVoiceMix && (package.VoiceMix == null || !package.VoiceMix.Exists))
                return outOfDateStatus;
            return PackageStatus.OK;
        }

        /// <summary>
        /// Only this handler is unsubscribed here; OnDownloadStringFailed detaches itself only when
        /// it runs.
        /// </summary>
        private void OnDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs args)
        {
            webRequest.DownloadStringCompleted -= this.OnDownloadStringCompleted;
            if (args.Error != null)
            {
                OnInitializationError(args.Error);
                return;
            }
            if (args.Cancelled)
            {
                OnCancelUpdate();
                return;
            }

            // Stored before parsing so a later StartUpdatingPackages can reuse it; a parse failure
            // still leaves this text in place.
            currentResult = args.Result;
            ResultDs result;

            try
            {
                result = ParseResult(currentResult);
            }
            catch (Exception exception)
            {
                // A parse failure raises both UpdateInitializationError and UpdateCanceled, in
                // that order, and clears the download queue.
                OnInitializationError(exception);
                OnCancelUpdate();
                Logs.Critical("CheckForUpdate - Could not properly load the bundle XML result, an exception occured : " +
                              exception.Message, "PackageUpdater");
                Logs.Critical("CheckForUpdate - Exception Stack trace : " + exception.StackTrace, "PackageUpdater");
                return;
            }

            bool updateNeeded;

            // This runs the full GetUpdates pass: packages may be created, categories are rebuilt,
            // removed packages are marked, and both status files are saved, so a check has lasting
            // effects even when no update follows.
            updateNeeded = CheckIfUpdateNeeded(result);

            // The switch to NonBusy re-derives every package's status from its files, replacing
            // statuses set during GetUpdates before the events fire.
            CurrentState = PackageUpdaterState.NonBusy;

            if (updateNeeded && UpdateAvailable != null)
            {
                UpdateAvailable.Invoke(this, new UpdaterEventArgs());
            }

            if (CheckForUpdateCompleted != null)
            {
                CheckForUpdateCompleted.Invoke(this, new CheckForUpdateEventArgs
                {
                    UpdateNeeded = updateNeeded
                });
            }
        }

        /// <summary>
        /// True when the server dropped any local package or any package has at least one file to
        /// fetch.
        /// </summary>
        private bool CheckIfUpdateNeeded(ResultDs result)
        {
            List<string> packagesToRemove;
            List<PackageItem> packagesToUpdate;
            GetUpdates(result, out packagesToUpdate, out packagesToRemove);

            return packagesToRemove.Count > 0 || packagesToUpdate.Count > 0;
        }

        /// <summary>
        /// Handles the end of a single file; both handlers are detached first so the next
        /// DownloadFiles call attaches a fresh pair.
        /// </summary>
        private void DownloadFileDataCompleted(object sender, AsyncCompletedEventArgs e)
        {
            webRequest.DownloadProgressChanged -= this.DownloadProgressChanged;
            webRequest.DownloadDataCompleted -= this.DownloadFileDataCompleted;

            // Marking the file as fully received even on failure keeps HasMoreFileToDownload and
            // GetNextFileToDownload from selecting it again.
            currentFileItem.BytesReceived = currentFileItem.BytesTotal;
            if (e.Error != null)
            {
                // An error or cancel abandons the rest of this package and goes to the next one;
                // MoveFiles is not reached, so nothing from this package is moved into place.
                OnUpdateDownloadError(e.Error, currentPackageItem.Id);
                DownloadPackage();
            }
            else if (e.Cancelled)
            {
                OnCancelPackage(currentPackageItem.Id);
                DownloadPackage();
            }
            else
            {
                // The completion args are cast to the data-specific type to read the downloaded
                // bytes, which go to the temp file only.
                fileSystem.WriteFile(currentFileItem.TempFilename, ((DownloadDataCompletedEventArgs) e).Result());
                DownloadFiles();
            }
        }

        /// <summary>
        /// Fetches the package's files in sequence, one request at a time; when none remain it
        /// moves them into place and continues with the next package.
        /// </summary>
        private void DownloadFiles()
        {
            if (!currentPackageItem.HasMoreFileToDownload())
            {
                MoveFiles();
                DownloadPackage();
            }
            else
            {
                currentFileItem = currentPackageItem.GetNextFileToDownload();
                webRequest.DownloadProgressChanged += this.DownloadProgressChanged;
                webRequest.DownloadDataCompleted += this.DownloadFileDataCompleted;
                webRequest.DownloadData(currentFileItem.Uri);
            }
        }

        /// <summary>
        /// Takes the head of the queue and calls itself for skipped or cancelled packages; when the
        /// queue is empty the whole update completes and the state returns to NonBusy.
        /// </summary>
        private void DownloadPackage()
        {
            if (currentItemsToDownload.Count == 0)
            {
                OnUpdateCompleted();
                return;
            }

            PackageItem packageItem = currentItemsToDownload[0];
            currentItemsToDownload.RemoveAt(0);

            UpdaterPackageEventArgs packageEvent = new UpdaterPackageEventArgs(packageItem.Id);
            OnPackageUpdateBegin(packageEvent);
            // Skip is checked before Cancel, so a handler that sets both gets a skip: the package
            // is reported completed without any download.
            if (packageEvent.Skip)
            {
                OnPackageUpdateCompleted(packageEvent);
                DownloadPackage();
            }
            else if (packageEvent.Cancel)
            {
                OnCancelPackage(packageItem.Id);
                DownloadPackage();
            }
            else
            {
                currentPackageItem = packageItem;
                // Downloading is set only here, after the begin handlers had their say and the
                // package became current.
                this.UpdatePackageStatus(packageEvent.Id, PackageStatus.Downloading);
                DownloadFiles();
            }
        }

        /// <summary>
        /// Clamps the counter to the expected size, so a server sending more bytes than announced
        /// cannot push the percentage past 100; for example, 1200 received of 1000 is stored as
        /// 1000.
        /// </summary>
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            currentFileItem.BytesReceived = args.BytesReceived;
            if (currentFileItem.BytesReceived > currentFileItem.BytesTotal)
                currentFileItem.BytesReceived = currentFileItem.BytesTotal;
            if (PackageUpdateProgress != null)
                PackageUpdateProgress.Invoke(this,
                    new UpdaterPackageUpdateProgressEventArgs(currentPackageItem.GetDownloadPercentage()));
        }

        /// <summary>
        /// An existing package is returned unchanged, so server changes to title or artists do not
        /// reach packages already known. A new one starts in Preview with all six file paths under
        /// "/songs/{id}".
        /// </summary>
        private Package GetOrCreatePackage(SongDs song, PackageItem packageItem)
        {
            Package package;
            if (!packageManager.TryGetValue(song.Id, out package))
            {
                string artistsString = "";
                string feats = "";
                // Role "0" artists form the main list and role "1" artists the featured list; for
                // A, B with role "0" and C with role "1" this gives "A, B feat. C". Artists with
                // other roles are left out.
                foreach (ArtistDs artist in song.Artists)
                {
                    if (artist.Role =="0")
                    {
                        if (0 < artistsString.Length)
                        {
                            artistsString += ", ";
                        }
                        artistsString += artist.Name;
                    }
                    if (artist.Role == "1")
                    {
                        if (0 < feats.Length)
                        {
                            feats += ", ";
                        }
                        feats += artist.Name;
                    }
                }
                if (!string.IsNullOrEmpty(feats))
                {
                    artistsString = artistsString.TrimEnd(',');
                    artistsString += " feat. " + feats;
                }
                package = new Package(threads,  song.Id, song.Weight, song.Title, song.Year, song.SongKey,
                    song.DurationSeconds, artistsString, fileSystem.GetLocalFile("/songs/" + packageItem.Id, "trackAMix.mp3"),
                    fileSystem.GetLocalFile("/songs/" + packageItem.Id, "trackCMix.mp3"),
                    fileSystem.GetLocalFile("/songs/" + packageItem.Id, "bg.jpg"),
                    fileSystem.GetLocalFile("/songs/" + packageItem.Id, "icon.png"),
                    fileSystem.GetLocalFile("/songs/" + packageItem.Id, "track.kml"),
                    fileSystem.GetLocalFile("/songs/" + packageItem.Id, "lyrics.txt"))
                {
                    Status = PackageStatus.Preview
                };
                packageManager.Add(package);
            }
            return package;
        }

        /// <summary>
        /// Rebuilds the category list from the bundle, creates packages for unseen songs, queues
        /// the files each song needs, and marks local packages the server no longer lists. Both
        /// status files are saved at the end.
        /// </summary>
        private void GetUpdates(ResultDs result, out List<PackageItem> packagesToUpdate, out List<string> packagesToRemove)
        {
            packagesToUpdate = new List<PackageItem>();
            packagesToRemove = new List<string>();
            Dictionary<string, SongDs> songsFromServer = new Dictionary<string, SongDs>();
            // Categories are rebuilt from scratch on each pass, so a category dropped by the
            // server disappears from the list.
            packageCategoryManagerCollection.Clear();
            foreach (CategoryDs categoryData in result.Bundle.Categories)
            {
                Category<Package> category = new Category<Package>(categoryData.Id, categoryData.Weight, categoryData.Name);
                foreach (SongDs song in categoryData.Songs)
                {
                    PackageItem packageItem = new PackageItem { Id = song.Id };
                    Package package = GetOrCreatePackage(song, packageItem);
                    category.Items.Add(package);
                    // A song listed in more than one category is matched and queued once.
                    if (songsFromServer.ContainsKey(song.Id))
                    {
                        continue;
                    }
                    songsFromServer.Add(song.Id, song);

                    AddPackageFilesToDownloadQueueIfNeeded(song, package, packageItem);
                    // Packages that need no files stay out of the download queue but remain in
                    // their categories.
                    if (0 < packageItem.FilesToDownload.Count)
                    {
                        packagesToUpdate.Add(packageItem);
                    }
                }
                packageCategoryManagerCollection.Add(category);
            }

            // Known packages are matched against the server's songs. A local package missing from
            // the server is marked Deleting and reported as a removal.
            foreach (Package package in packageManager)
            {
                string key = package.Key;
                if (songsFromServer.ContainsKey(key))
                {
                    songsFromServer.Remove(key);
                }
                else
                {
                    package.Status = PackageStatus.Deleting;
                    packagesToRemove.Add(key);
                }
            }
            // The package list is saved with the Deleting marks in place; removal itself happens
            // later in UpdatePackages.
            packageManager.Save(fileSystem, packageStatus);
			packageCategoryManagerCollection.Save (fileSystem, categoryPackageStatus);
        }

        /// <summary>
        /// Loads an existing status file, or writes the empty collection to create one and reports
        /// success. A file that fails to load is logged and deleted, so the next call starts from a
        /// fresh file.
        /// </summary>
        internal static bool LoadManager<T>(IFileSystem fileSystem, ManagerBaseCollection<T> manager, FileInfo file) where T : IKeyable
        {
            if (file.Exists)
            {
                try
                {
                    manager.Load(fileSystem, file);
                }
                catch (Exception exception)
                {
                    Logs.Critical("LoadManager - Could not properly load the XML file : " + file.Name + ", an exception occured : " +
                              exception.Message, "PackageUpdater");
                    Logs.Critical("LoadManager - Exception Stack trace : " + exception.StackTrace, "PackageUpdater");
                    fileSystem.RemoveFile(file);
                    return false;
                }
            }
            else
            {
                manager.Save(fileSystem, file);
            }
            return true;
        }

        /// <summary>
        /// Runs once per package after all its files arrived. Each target is renamed to its temp
        /// file's name and the temp file moved onto it; any exception reports a download error, so
        /// the package does not complete and files moved before the failure stay moved.
        /// </summary>
        private void MoveFiles()
        {
            try
            {
                foreach (FileItem fileItem in currentPackageItem.FilesToDownload)
                {
                    fileItem.Filename.ChangeName(fileItem.TempFilename.Name);
                    fileSystem.MoveTo(fileItem.TempFilename, fileItem.Filename);
                }
                OnPackageUpdateCompleted(new UpdaterPackageEventArgs(currentPackageItem.Id));
            }
            catch (Exception exception)
            {
                OnUpdateDownloadError(exception, currentPackageItem.Id);
            }
        }

        /// <summary>
        /// Marks the package as Error and saves the list before raising the event, so a handler
        /// reading the status file sees the new state.
        /// </summary>
        private void OnCancelPackage(string id)
        {
            this.UpdatePackageStatus(id, PackageStatus.Error);
            packageManager.Save(fileSystem, packageStatus);
            if (PackageUpdateCanceled != null)
            {
                PackageUpdateCanceled.Invoke(this, new UpdaterPackageEventArgs(id));
            }
        }

        /// <summary>
        /// Clearing the queue means no further packages are fetched; the NonBusy switch recomputes
        /// statuses first.
        /// </summary>
        private void OnCancelUpdate()
        {
            CurrentState = PackageUpdaterState.NonBusy;
            currentItemsToDownload.Clear();
            if (UpdateCanceled != null)
            {
                UpdateCanceled.Invoke(this, new UpdaterEventArgs());
            }
        }

        /// <summary>
        /// A cancelled request ends the check like a cancel; any other failure, including a null
        /// error, goes to UpdateInitializationError.
        /// </summary>
        private void OnDownloadStringFailed(object sender, AsyncCompletedEventArgs args)
        {
            webRequest.DownloadStringFailed -= this.OnDownloadStringFailed;
            if (args.Cancelled)
            {
                OnCancelUpdate();
                return;
            }
            OnInitializationError(args.Error);
        }

        /// <summary>
        /// Returns the state to NonBusy before raising the event, so a handler may start a new
        /// check straight away.
        /// </summary>
        private void OnInitializationError(Exception e)
        {
            CurrentState = PackageUpdaterState.NonBusy;
            if (UpdateInitializationError != null)
            {
                UpdateInitializationError.Invoke(this, new UpdaterErrorEventArgs(e));
            }
        }

        private void OnPackageUpdateBegin(UpdaterPackageEventArgs packageEvent)
        {
            if (PackageUpdateBegin != null)
            {
                PackageUpdateBegin.Invoke(this, packageEvent);
            }
        }

        /// <summary>
        /// Status is recomputed with willUpdate false, so a package still lacking a wanted file
        /// ends as Preview, otherwise OK. Handlers get new args with the same id, so flags they set
        /// here have no effect.
        /// </summary>
        private void OnPackageUpdateCompleted(UpdaterPackageEventArgs packageEvent)
        {
            PackageStatus packageStatus = this.AreUpdaterParamsFulfilled(packageEvent.Id, false);
            this.UpdatePackageStatus(packageEvent.Id, packageStatus);
            packageManager.Save(fileSystem, this.packageStatus);
            if (PackageUpdateCompleted != null)
            {
                PackageUpdateCompleted.Invoke(this, new UpdaterPackageEventArgs(packageEvent.Id));
            }
        }

        private void OnUpdateCompleted()
        {
            CurrentState = PackageUpdaterState.NonBusy;
            if (UpdateCompleted != null)
            {
                UpdateCompleted.Invoke(this, new UpdaterEventArgs());
            }
        }

        /// <summary>
        /// Marks the package as Error and saves before notifying; the pipeline continues after this
        /// only through the caller.
        /// </summary>
        private void OnUpdateDownloadError(Exception e, string id)
        {
            this.UpdatePackageStatus(id, PackageStatus.Error);
            packageManager.Save(fileSystem, this.packageStatus);
            if (UpdateDownloadError != null)
            {
                UpdateDownloadError.Invoke(this, new UpdaterErrorEventArgs(e));
            }
        }

        /// <summary>
        /// A parse failure stops the update after raising both the error and the cancel events, and
        /// the existing queue is not started.
        /// </summary>
        private void StartUpdate()
        {
            if (!string.IsNullOrEmpty(currentResult))
            {
                ResultDs result;

                try
                {
                    result = ParseResult(currentResult);
                }
                catch (Exception exception)
                {
                    OnInitializationError(exception);
                    OnCancelUpdate();
                    Logs.Critical("StartUpdate - Could not properly load the bundle XML result, an exception occured : " +
                                  exception.Message, "PackageUpdater");
                    Logs.Critical("StartUpdate - Exception Stack trace : " + exception.StackTrace, "PackageUpdater");
                    return;
                }

                UpdatePackages(result);
            }

            DownloadPackage();
        }

        private void UpdatePackageStatus(string id, PackageStatus status)
        {
            UpdatePackageStatus(PackageManager.GetPackageFromKey(id), status);
        }

        /// <summary>
        /// Runs GetUpdates again on the stored XML, so removals and the queue reflect the files on
        /// disk right now rather than at check time.
        /// </summary>
        private void UpdatePackages(ResultDs result)
        {
            List<string> packagesToRemove;
            List<PackageItem> packagesToUpdate;
            GetUpdates(result, out packagesToUpdate, out packagesToRemove);

            foreach (string key in packagesToRemove)
            {
                UpdaterPackageEventArgs packageEvent = new UpdaterPackageEventArgs(key);
                if (PackageUpdateRemoved != null)
                    PackageUpdateRemoved(this, packageEvent);
                // A handler that sets Skip keeps the package in the manager; its status stays
                // Deleting.
                if (!packageEvent.Skip)
                {
                    packageManager.Remove(key);
                }
            }
            // The fresh list replaces the queue rather than adding to it, so packages left from an
            // earlier run are dropped.
            currentItemsToDownload = packagesToUpdate;
        }

        /// <summary>
        /// One file to download: BytesTotal comes from the server's announced size, and
        /// BytesReceived tracks progress and is set to BytesTotal once the file ends, whatever the
        /// outcome.
        /// </summary>
        private sealed class FileItem
        {
            public long BytesReceived;
            public long BytesTotal;
            public FileInfo Filename;
            public FileInfo TempFilename;
            public Uri Uri;
        }

        /// <summary>
        /// A package queued for download, with its files in the order they were added: A mix, C
        /// mix, map, lyrics, background, then icon.
        /// </summary>
        private sealed class PackageItem
        {
            public readonly List<FileItem> FilesToDownload = new List<FileItem>();
            public string Id;

            /// <summary>
            /// Float sums keep the division fractional; for files of 1000 and 3000 bytes with 1000
            /// and 500 received, 1500 over 4000 gives 37 after truncation.
            /// </summary>
            public int GetDownloadPercentage()
            {
                float bytesReceivedCounter = 0.0f;
                float bytesTotalCounter = 0.0f;
                foreach (FileItem fileItem in this.FilesToDownload)
                {
                    bytesReceivedCounter += fileItem.BytesReceived;
                    bytesTotalCounter += fileItem.BytesTotal;
                }
                return (int) ((bytesReceivedCounter/bytesTotalCounter)*100);
            }

            public FileItem GetNextFileToDownload()
            {
                // Files whose progress counter is still zero count as not started. Once a file
                // completes, or fails, its BytesReceived is set to BytesTotal. So it is never
                // picked again, and the package loop moves forward.
                return FilesToDownload.FirstOrDefault(f => f.BytesReceived == 0);
            }

            /// <summary>
            /// A file whose expected size is zero never counts as pending, so it is never
            /// downloaded.
            /// </summary>
            public bool HasMoreFileToDownload()
            {
                return FilesToDownload.Any(f => f.BytesReceived < f.BytesTotal);
            }
        }
    }
}
