/*
 * Launcher activity, locked to landscape, that builds the UI root and tracks the app's unlock
 * state. OnCreate registers the activity and frame services, shows a splash page as navigation
 * root, then on a worker thread notifies the application and, only while the app is locked, starts
 * a payment manager and scans existing purchases. Purchase callbacks, BuyUpgrade and UnlockApp all
 * end in SetAppTypeProperty, which sets the play log's app type and a Firebase user property.
 * OnResume and OnStop time each visible session for analytics and raise the background event.
 * OnCreate must run first, because it assigns firebaseAnalytics and paymentManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using ZenroVik.Resources;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Firebase.Analytics;
using Stingray.Payment.Android.API;
using Stingray.Payment.Core;
using Stingray.Utils.API;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core.Component;
using Android.Widget;
using Stingray.Logging.API;
using ZenroVik.Android.Implementations;
using ZenroVik.Android.Pages;
using ZenroVik.Android.Views;
using ZenroVik.LogPlay;
using ZenroVik.Network.DataSources;
using System.Globalization;

namespace ZenroVik.Android
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Landscape, Theme = ThemeSetup.DefaultTheme,
        WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class MainActivity : FragmentActivity, IEnableUserInteraction
    {
        /// <summary>
        /// Adding a delegate that is already in the invocation list is ignored, so each handler
        /// runs at most once per event; removal has no such check.
        /// </summary>
        public event EventHandler<BackgroundEventArgs> BackgroundEventHandler
        {
            add
            {
                if (!backgroundEventHandler.GetInvocationList().Contains(value))
                    backgroundEventHandler += value;
            }
            remove { backgroundEventHandler -= value; }
        }

        /// <summary>
        /// Starts as a no-op lambda, so the field is never null and both GetInvocationList and
        /// SendBackgroundEvent can use it without a null check.
        /// </summary>
        private EventHandler<BackgroundEventArgs> backgroundEventHandler = (s, e) => { };
        /// <summary>
        /// MinValue means no session is open; OnStop reports a duration only after OnResume has set
        /// a real time.
        /// </summary>
        private DateTime resumeDate = DateTime.MinValue;

        private FirebaseAnalytics firebaseAnalytics;

        public bool EnableUserInteraction { get; set; }

        public KaraokeNavigationRootController NavigationController { get; private set; }

        private PaymentManagerAndroid paymentManager;

        public IReadOnlyStingrayList<IProduct> Products { get; set; }

        public CommandManager CommandManager { get; set; }

        /// <summary>
        /// Needs paymentManager, which OnCreate creates only when the app was not already unlocked.
        /// The purchase itself happens in OnProductsReceived once the product list arrives.
        /// </summary>
        public void BuyUpgrade()
        {
            firebaseAnalytics.LogEvent("GetProduct", null);
            var productsPromise = paymentManager.GetProducts();
            productsPromise.OnThen += OnProductsReceived;
            productsPromise.OnOtherwise += OnPaymentError;
        }

        /// <summary>
        /// Copies the list into a factory-made StingrayList and exposes it read-only. Only the
        /// first product is bought; an empty list logs nothing and starts no purchase.
        /// </summary>
        private void OnProductsReceived(IList<IProduct> productList)
        {
            var products = ObjectFactory.Create<StingrayList<IProduct>>();
            foreach (var product in productList)
                products.Add(product);

            Products = products.AsReadOnly();
            if (Products?.Count > 0)
            {
                firebaseAnalytics.LogEvent("BuyUpgrade", null);
                var buyPromise = paymentManager.BuyProduct(Products[0]);
                buyPromise.OnThen += OnPurchaseSuccess;
                buyPromise.OnOtherwise += OnPurchaseError;
            }
        }

        public override void OnBackPressed()
        {
            // If backwards navigation is not handled we send activity to back
            if (!CommandManager.NavigateBack())
                MoveTaskToBack(true);
        }

        /// <summary>
        /// paymentManager stays null when the app was unlocked at start, and then no validation
        /// runs.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Check if this is the result of a purchase
            paymentManager?.ValidatePurchaseResult(requestCode, resultCode, data);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
            firebaseAnalytics.LogEvent("app_open", null);

            SetContentView(Resource.Layout.Activity_Main);

            EnableUserInteraction = true;

            // The activity and frame services are put in the service locator before the navigation
            // controller and splash page are created.
            new ActivityService {Activity = this}.AddToServiceLocator();
            new FrameService
            {
                ViewContainer = FindViewById<FrameLayout>(Resource.Id.frameView),
                MainView = FindViewById<ViewGroup>(Resource.Id.mainView)
            }.AddToServiceLocator();

            NavigationController = new KaraokeNavigationRootController
            {
                UserInteraction = this
            };

            // The splash page is built directly rather than through ObjectFactory and set as root
            // with the default animation direction.
            var page = new SplashScreenPage {PageID = "SplashScreen"};

            var vc = new StingrayUIViewController();
            vc.CreateViewController(page, null);
            NavigationController.SetRoot(vc, default(AnimationDirection));

            var application = (ZenroVikApplication) Application;
            // The application callback and the purchase check run on the worker thread, after the
            // splash page is already in place.
            application.Threads.Worker.Post(() =>
            {
                application.MainActivityCreated(this, firebaseAnalytics);

                // A locked app queries existing purchases to decide its type. An unlocked one gets
                // its type set at once.
                if (!application.SimplePackageManager.IsAppUnlocked)
                {
                    paymentManager = new PaymentManagerAndroid();
                    paymentManager.Initialize(this);
                    paymentManager.StartPaymentManager();
                    var purchasesPromise = paymentManager.GetPurchases();
                    purchasesPromise.OnThen += OnPurchasesListSuccess;
                    purchasesPromise.OnOtherwise += OnCheckPurchaseError;
                }
                else SetAppTypeProperty();
            });
        }

        /// <summary>
        /// Even when the purchase check fails, the app type is still set from the current unlock
        /// state.
        /// </summary>
        private void OnCheckPurchaseError(PaymentError error)
        {
            Logs.Critical($"OnCheckPurchaseError:{error}", "payment");

            SetAppTypeProperty();

            var bundle = new Bundle();
            bundle.PutString("error", error.ToString());
            firebaseAnalytics.LogEvent("OnCheckPurchaseError", bundle);
        }

        /// <summary>
        /// Handles failures to fetch products. Only ItemUnavailable and PurchaseServiceUnavailable
        /// show a popup and restart the payment manager; every other error is only logged.
        /// </summary>
        private void OnPaymentError(PaymentError error)
        {
            Logs.Critical($"OnPaymentError:{error}", "payment");

            var bundle = new Bundle();
            bundle.PutString("error", error.ToString());
            firebaseAnalytics.LogEvent("OnPaymentError", bundle);

            string messageText = null;
            switch (error)
            {
                case PaymentError.ItemUnavailable:
                case PaymentError.PurchaseServiceUnavailable:
                    messageText = Strings.StoreNotAvailable;
                    // Stopping and then starting again gives the payment manager a fresh start for
                    // the next BuyUpgrade.
                    paymentManager.StopPaymentManager();
                    paymentManager.StartPaymentManager();
                    break;
            }

            if (messageText != null)
            {
                var dialog = new PopupMessageDialog(this)
                {
                    MessageTextView = messageText
                };
                dialog.Show();
            }
        }

        /// <summary>
        /// ItemAlreadyOwned counts as a success and unlocks the app; other purchase errors are only
        /// logged.
        /// </summary>
        private void OnPurchaseError(PaymentError error)
        {
            Logs.Critical($"OnPaymentError:{error}", "payment");
            var bundle = new Bundle();
            bundle.PutString("error", error.ToString());
            firebaseAnalytics.LogEvent("OnPurchaseError", bundle);

            if (error == PaymentError.ItemAlreadyOwned)
                UnlockApp();
        }

        /// <summary>
        /// Each entry is JSON parsed into PurchaseData. The first entry with the matching product
        /// id and a purchaseState of "0" unlocks the app and stops the scan; if none matches, the
        /// app type is set from the current state.
        /// </summary>
        private void OnPurchasesListSuccess(IList<string> purchasedList)
        {
            foreach (var item in purchasedList)
            {
                var purchaseData = Newtonsoft.Json.JsonConvert.DeserializeObject<PurchaseData>(item);
                if (purchaseData.productId == "stingray.karaoke.kids.testinapp" && purchaseData.purchaseState == "0")
                {
                    UnlockApp();
                    return;
                }
            }

            SetAppTypeProperty();
        }

        private void OnPurchaseSuccess(StingrayVoid obj)
        {
            Logs.Critical("OnPurchaseSuccess", "payment");
            firebaseAnalytics.LogEvent("BuyUpgradeSuccess", null);
            UnlockApp();
        }

        /// <summary>
        /// Stops the payment manager only if OnCreate created one.
        /// </summary>
        protected override void OnDestroy()
        {
            paymentManager?.StopPaymentManager();
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Marks the session start that OnStop measures against. The event that follows reports
            // IsInBackground as false.
            resumeDate = DateTime.Now;
            var bundle = new Bundle();
            bundle.PutString("session_start", resumeDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));

            firebaseAnalytics.LogEvent("app_resume", bundle);
            SendBackgroundEvent(false);
        }

        protected override void OnStop()
        {
            base.OnStop();

            Bundle bundle = null;
            if (resumeDate != DateTime.MinValue)
            {
                var end = DateTime.Now;
                var diff = end - resumeDate;

                var sessionSeconds = diff.TotalSeconds;
                // Clamps the duration so the int cast stays in range: a negative gap from a clock
                // change becomes 0. Example: resumed at 10:00:00 and stopped at 10:01:30.5 gives
                // 90.5, which is sent as 90.
                sessionSeconds = Math.Min(Math.Max(sessionSeconds, 0), int.MaxValue);

                bundle = new Bundle();
                bundle.PutInt("session_duration_sec", (int)sessionSeconds);
                bundle.PutString("session_end", end.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));

                // Resetting means a second OnStop without an OnResume in between logs app_stop
                // with a null bundle.
                resumeDate = DateTime.MinValue;
            }
            
            firebaseAnalytics.LogEvent("app_stop", bundle);
            SendBackgroundEvent(true);
        }

        private void SendBackgroundEvent(bool inBackground)
        {
            backgroundEventHandler(this, new BackgroundEventArgs {IsInBackground = inBackground});
        }

        /// <summary>
        /// Marks all packages unlocked, so SetAppTypeProperty then reads IsAppUnlocked as true and
        /// reports Full to both the play log and Firebase.
        /// </summary>
        private void UnlockApp()
        {
            var app = (ZenroVikApplication) Application;
            app.SimplePackageManager.SetIsUnlockStateAllPackages(true);
            app.LogPlaySystem.AppType = AppType.Full;
            SetAppTypeProperty();
        }

        /// <summary>
        /// The unlock flag alone decides the type: unlocked gives Full, otherwise Demo.
        /// </summary>
        private void SetAppTypeProperty()
        {
            var app = (ZenroVikApplication) Application;
            var appType = app.SimplePackageManager.IsAppUnlocked ? AppType.Full : AppType.Demo;
            app.LogPlaySystem.AppType = appType;
            firebaseAnalytics.SetUserProperty("appType", appType.ToString());
        }
    }

    /// <summary>
    /// Runs AnimationEndAction once, when the animation ends. Cancelling clears the action first,
    /// so an end callback that still arrives has nothing to run. Both paths remove all listeners
    /// from the animator.
    /// </summary>
    public class AnimListener : Java.Lang.Object, global::Android.Animation.Animator.IAnimatorListener
    {
        public Action AnimationEndAction { get; set; }

        public void OnAnimationCancel(global::Android.Animation.Animator animation)
        {
            animation.RemoveAllListeners();
            AnimationEndAction = null;
        }

        public void OnAnimationEnd(global::Android.Animation.Animator animation)
        {
            AnimationEndAction?.Invoke();
            animation.RemoveAllListeners();
            AnimationEndAction = null;
        }

        public void OnAnimationRepeat(global::Android.Animation.Animator animation)
        {
        }

        public void OnAnimationStart(global::Android.Animation.Animator animation)
        {
        }
    }

    public class GlobalLayoutListener : Java.Lang.Object, global::Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Write-only outside the class; it is called on every global layout pass and may be left
        /// null.
        /// </summary>
        public Action OnLayout { private get; set; }

        public void OnGlobalLayout()
        {
            OnLayout?.Invoke();
        }
    }

    public class BackgroundEventArgs : EventArgs
    {
        /// <summary>
        /// True when raised from OnStop and false when raised from OnResume.
        /// </summary>
        public bool IsInBackground { get; set; }
    }
}
