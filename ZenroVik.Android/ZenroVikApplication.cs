/*
 * Sets up the app-wide services for the karaoke app inside the Android Application object.
 * OnCreate builds the UI and worker thread queues and runs factory setup. MainActivityCreated must
 * run after it, because it reads Threads. It hooks up logging, the UI command manager, the
 * typeface and the culture, and refreshes FileSystem.xml when the saved version code differs. It
 * then loads the file system and the package manager, seeding the status files from embedded
 * copies, and starts the play logging system. Last it builds the ordered category list and hands
 * navigation to the activity, which is sent to the splash screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Java.IO;

using ZenroVik.Android.Implementations;
using ZenroVik.Deployment;
using ZenroVik.Network;
using ZenroVik.LogPlay;

using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Android.Implementation.Monitor;

using Cyrodor.UI.Core.Utils;
using Firebase.Analytics;
using Cyrodor.Threading.Core;
using Cyrodor.Threading.Android.API;
using TweenEngine;
using Cyrodor.UI.Core;

namespace ZenroVik.Android
{
    //You can specify additional application information in this attribute
    [Application(Label = "Kids' Karaoke", Icon = "@drawable/Icon")]
    public class ZenroVikApplication : Application
    {
        /// <summary>
        /// Key in the activity's private preferences that holds the version code at which
        /// FileSystem.xml was last written.
        /// </summary>
        private const string KEY_VERSION = "version";
        private const string PLATFORM_CODE = "android";
        private const string SERVER_URL = "https://stage-www.songs-service.example/donke-web";
        private const string SKU_CODE = "kidsKaraoke";

        private const string TYPE_FACE_PATH = "Fonts/Roboto-Black.ttf";

        /// <summary>
        /// Created in MainActivityCreated; its CommandManager is handed to the activity.
        /// </summary>
        private KaraokeUI karaokeUI;

        /// <summary>
        /// The Android runtime needs this JNI constructor to build the managed wrapper for the Java
        /// application object.
        /// </summary>
        public ZenroVikApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer) {}

        private LogPlaySystem logPlaySystem;

        /// <summary>
        /// Null until MainActivityCreated has built the system.
        /// </summary>
        public ILogPlaySystem LogPlaySystem {
            get { return logPlaySystem; }
        }

        /// <summary>
        /// Filled by LoadCategoriesResources and sorted by ascending weight.
        /// </summary>
        public IList<UICategory> CategoriesResourceList {get; private set;}
        public FileSystemAndroid FileSystem {get; private set;}
        public Typeface KaraokePlayerTypeface { get; private set; }

        public LegalDocsModel LegalDocs { get; private set; }

        public RequestFactory RequestFactory { get; private set; }

        public SimplePackageManager SimplePackageManager { get; set; }

        public IThreads Threads { get; private set; }

        /// <summary>
        /// Needs Threads from OnCreate, which the UI, tween and package setup and the navigation
        /// wiring use, so it fails if called before OnCreate.
        /// </summary>
        public void MainActivityCreated(MainActivity mainActivity, FirebaseAnalytics analytics)
        {
            #region FileSystem Initialization
            
            // The log writer is set first so that later Critical messages, including package load
            // and log system failures, go to the Android debug log.
            Stingray.Logging.API.Logs.SetWriter(message => {
                global::Android.Util.Log.Debug("ZenroVikApplication", message);
            });
            
            karaokeUI = new KaraokeUI(Threads);

            // The UI and its command manager refer to each other, so the back reference is set
            // right after construction.
            karaokeUI.CommandManager.KaraokeUI = karaokeUI;

            KaraokePlayerTypeface = Typeface.CreateFromAsset(Assets, TYPE_FACE_PATH);

            // Only the language part of the locale is used, so for example fr_CA gives the culture
            // "fr".
            ZenroVik.Resources.Strings.Culture = new CultureInfo(ApplicationContext.Resources.Configuration.Locale.Language);

            StingrayTweenSystem.GetTweenSystemInstance().UIThreadQueue = this.Threads.Ui;
            // Compared against the saved version to decide whether FileSystem.xml must be
            // rewritten.
            var version = PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, 0).VersionCode;
            var savedVersion = GetSavedVersion(mainActivity);

            using (File fileSystemFile = new File(global::Android.App.Application.Context.FilesDir.AbsolutePath, "FileSystem.xml"))
            {
                // A saved version other than the current version code, including the GetInt
                // default of 0 when no version has been stored, means an existing FileSystem.xml
                // was written by another version. It is then discarded and rewritten from the
                // embedded copy.
                if (fileSystemFile.Exists() && savedVersion != version)
                {
                    fileSystemFile.Delete();
                }

                if (fileSystemFile.Exists() == false)
                {
                    // The version is stored only when the file is (re)written. A later launch of the
                    // same version therefore keeps the file.
                    SetVersion(mainActivity, version);
                    // The new file gets the embedded XML string encoded as UTF-8 bytes.
                    fileSystemFile.CreateNewFile();
                    using (var outputStream = new FileOutputStream(fileSystemFile))
                    {
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(FileSystemXmlString.FileSystemXml);
                        outputStream.Write(bytes);
                    }
                }                
            }

            // Raw resource names are turned into ids through ConvertResourceId.
            FileSystem = new FileSystemAndroid(ApplicationContext)
            {
                GetRawResourceId = ConvertResourceId
            };

            // Runs after the block above has made sure FileSystem.xml exists.
            FileSystem.Load();
            var packageStatus = FileSystem.GetLocalFile("/", "PackageStatus.xml");
            var packageCategoryStatus = FileSystem.GetLocalFile("/", "PackageCategoryStatus.xml");

            // A missing status file is seeded: PackageStatus from an embedded string, the category
            // status from a copy in the APK.
            if (!packageStatus.Exists)
            {
                WritePackageStatusXml(packageStatus);
            }

            if (!packageCategoryStatus.Exists)
            {
                WritePackageCategoryStatus(packageCategoryStatus);
            }
            
            RequestFactory = new RequestFactory {
            	BaseServerUrl = SERVER_URL,
            	Timeout = TimeSpan.FromSeconds(20),
            	Sku = SKU_CODE
            };

            SimplePackageManager = new SimplePackageManager(FileSystem, packageStatus, packageCategoryStatus, Threads);

            // If loading fails, both status files are overwritten with their initial copies and
            // the load is tried once more. A second failure is only logged, and startup goes on.
            if (!SimplePackageManager.Load())
            {
                WritePackageStatusXml(packageStatus);
                WritePackageCategoryStatus(packageCategoryStatus);

                if (!SimplePackageManager.Load())
                {
                    Stingray.Logging.API.Logs.Critical("LOADING ERROR - The PackageUpdater were unable to reload the initial files from the .apk.", "SELROTEC");
                }
            }    
            
            RequestFactory = new RequestFactory {
                BaseServerUrl = SERVER_URL,
                Timeout = TimeSpan.FromSeconds(20),
                Sku = SKU_CODE
            };
            
            // Both animatable types share one accessor type.
            StingrayTweenSystem.GetTweenSystemInstance().RegisterAccessor(typeof(KaraokePlayerAnimatable), new KaraokePlayerAccessor());
            StingrayTweenSystem.GetTweenSystemInstance().RegisterAccessor(typeof(KaraokePlayerAnimatables), new KaraokePlayerAccessor());
            
            // The "misc" preferences file backs the device id, which is read when the log play
            // system is built.
            var userPreference = new AndroidUserPreferences();
            userPreference.SetUserPreferences(ApplicationContext.GetSharedPreferences("misc", FileCreationMode.Private));
            var deviceId = new DeviceId
            {
                UserPreference = userPreference
            };
            
            #endregion

            // Receives the same locale language code as the string culture.
            LegalDocs = new LegalDocsModel(SERVER_URL, SKU_CODE, ApplicationContext.Resources.Configuration.Locale.Language);

            LogAnalyticsStrategy logAnalyticsStrategy = new LogAnalyticsStrategy {
            	Analytics = analytics
            };

            #region PlaySystem Initialization

            logPlaySystem = new LogPlaySystem(deviceId.GetId(), PLATFORM_CODE, logAnalyticsStrategy);

            // A failure in Init is logged with its message and stack trace and not rethrown, so
            // the app still reaches the splash screen.
            try 
            {
                logPlaySystem.Init();
            } 
            catch (Exception ex) 
            {
            	Stingray.Logging.API.Logs.Critical("An exception occurs while loading the log System : " + ex.Message, "SELROTEC");
            	Stingray.Logging.API.Logs.Critical("StackTrace : " + ex.StackTrace, "SELROTEC");
            }

            #endregion
            // This needs the loaded SimplePackageManager. A category key without an entry in
            // categoryBindings is left out.
            LoadCategoriesResources();

            // The command manager gets the navigation controller before NavigateToSplash, which is
            // the final step.
            mainActivity.NavigationController.UiThreadQueue = Threads.Ui;
            mainActivity.CommandManager = karaokeUI.CommandManager;
            karaokeUI.CommandManager.NavigationController = mainActivity.NavigationController;
            karaokeUI.CommandManager.NavigateToSplash();
        }
        
        public override void OnCreate()
        {
            base.OnCreate();
            // The thread queues are created before factory setup, which receives them.
            this.Threads = CreateThreads();
            KaraokeFactorySetup.Setup(this, ActivityMonitor.Instance, this.Threads);
        }
        
        /// <summary>
        /// Each call returns a new pair of queues; OnCreate stores the result in Threads.
        /// </summary>
        protected IThreads CreateThreads()
        {
            return new StingrayThreads()
            {
                Ui = new UIThreadQueue(),
                Worker = new WorkerThreadQueue()
            };
        }
        
        /// <summary>
        /// Looks the name up among the members of Resource.Raw through ResourcesUtils.
        /// </summary>
        private static int ConvertResourceId(string resourceName)
        {
            return ResourcesUtils.GetResourceID(typeof (Resource.Raw), resourceName);
        }
        
        /// <summary>
        /// Builds the path to playLogs.data in the app's files directory; building the File object
        /// does not create the file.
        /// </summary>
        static String GetLogFilePath() {
            File logPlaysFile = new File(Application.Context.FilesDir, "playLogs.data");

            return logPlaysFile.AbsolutePath;
        }

        static int GetSavedVersion(Activity activity)
		{
			// Returns 0 when no version has been stored yet.
			return activity.GetPreferences(FileCreationMode.Private).GetInt(KEY_VERSION, 0);
		}
		
		static void SetVersion(Activity activity, int versionCode)
		{
			// Commit writes the value synchronously, before FileSystem.xml is rewritten.
			ISharedPreferencesEditor editor = activity.GetPreferences(FileCreationMode.Private).Edit();
			editor.PutInt(KEY_VERSION, versionCode);
			editor.Commit();
		}
        
        void LoadCategoriesResources()
        {
            // Maps category keys to drawable resource ids.
            var categoryBindings = new Dictionary<string, int>(6);
            
            categoryBindings.Add("15", 2130837607);
            categoryBindings.Add("16", 2130837617);
            categoryBindings.Add("17", 2130837628);
            categoryBindings.Add("18", 2130837629);
            categoryBindings.Add("19", 2130837593);
            
            // A category whose key has no binding is dropped; the others take their resource id
            // from the map and their weight from the package manager.
            var categories =
            from category in SimplePackageManager.PackageCategoryManagerCollection.GetCategories()
            where categoryBindings.ContainsKey(category.Key)
            select new UICategory()
            {
                Key = category.Key,
                ResourceId = categoryBindings[category.Key],
                Weight = category.Weight
            };
            
            // OrderBy is stable, so categories with equal weight keep the order the package
            // manager gave them.
            CategoriesResourceList = (from category in categories.ToList()
                                                orderby category.Weight ascending
                                                select category).ToList();
        }
        
        /// <summary>
        /// Writes the package category status.
        /// </summary>
        /// <param name='packageCategoryStatus'>
        /// Package category status.
        /// </param>
        void WritePackageCategoryStatus(Cyrodor.FileSystem.FileInfo packageCategoryStatus)
        {
            // The local category status file is replaced by a copy of the
            // InitialPackageCategoryStatus file from the APK.
            var initialPackageCategoryStatus = FileSystem.GetApkFile("/", "InitialPackageCategoryStatus");
            
            FileSystem.CopyTo(initialPackageCategoryStatus, packageCategoryStatus);
        }
        
        /// <summary>
        /// Writes the package status xml.
        /// </summary>
        void WritePackageStatusXml(Cyrodor.FileSystem.FileInfo packageStatus)
        {
            // The embedded PackageStatus XML string is written as the whole content of the local
            // file.
            FileSystem.WriteFile(packageStatus, PackageStatusXmlString.PackageStatusXml);
        }
    }
}
