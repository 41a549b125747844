using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Stingray.Payment.Android.API;
using Stingray.Payment.Core;
using Xunit;
using ZenroVik.Android.Implementations;
using Looper = global::Android.OS.Looper;

namespace ZenroVik.Android.Tests
{
    /// <summary>
    /// The unlock: startup checks the purchases, a tap on a locked song starts the purchase
    /// (MainActivity.BuyUpgrade); the billing stand-in answers unpaid, so the app stays Demo, and
    /// only a test's own call on PaymentManager.TestStore unlocks it. The app runs in this
    /// process, where the test can reach the billing stand-in's TestStore.
    /// </summary>
    public class UnlockTests : AppDataTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(15);

        [Fact]
        public void UnpaidTheAppStaysDemoAndATapOnALockedSongBuysNothing()
        {
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
                Assert.Contains(app.Log, line => line == "D/Billing: GetPurchases: 0 purchase(s)");
                Assert.Contains(app.Log, line => line == "Analytics: SetUserProperty appType=Demo");

                app.Send("tap CategorieCarouselView");
                MainMenuTests.UntilSongList(app);
                var tap = app.Send("tap SongCarouselView");
                Assert.Equal(
                    new[] { "Analytics: LogEvent GetProduct", "D/Billing: GetProducts (inapp): " + PaymentManagerAndroid.UPGRADE_PURCHASE, "Analytics: LogEvent BuyUpgrade" },
                    tap.Where(line => line.Contains("GetProduct") || line.Contains("BuyUpgrade")).Take(3));
                Assert.Contains(tap, line => line == "Analytics: LogEvent OnPurchaseError {error=UserCancelled}");

                app.Send("wait 500");
                var screen = app.Send("screen");
                Assert.Contains(screen, line => line.Contains("#MainMenuView"));
                Assert.Equal(4, screen.Count(line => line.Contains("desc=\"Locked\"")));
                Assert.DoesNotContain(app.Log, line => line.Contains("appType=Full"));
            }
        }

        /// <summary>
        /// All in one app run, as the app's statics allow one per process: the store unreachable at
        /// start and at a purchase, then a purchase reported already owned, then one that goes
        /// through.
        /// </summary>
        [Fact]
        public void OnlyATestsStoreUnlocksTheAppAndAnUnreachableStoreIsReported()
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            PaymentManager.TestStore.Reset();
            PaymentManager.TestStore.Unavailable = true;
            try
            {
                var host = new AndroidHost.Host();
                host.Start(data);
                Until(host, () => output.ToString().Contains("appType="));
                Assert.Contains("Critical [payment] OnCheckPurchaseError:PurchaseServiceUnavailable", output.ToString());
                Assert.Contains("Analytics: SetUserProperty appType=Demo", output.ToString());
                Until(host, () => host.Screen().Contains(AppDriver.MenuLaidOut));

                // The store unreachable at a purchase: the message, and the payment manager restarts.
                host.Tap("CategorieCarouselView");
                Until(host, () => host.Screen().Contains("scroll=0,454"));
                var before = output.ToString().Length;
                host.Tap("SongCarouselView");
                var dialog = host.Screen();
                Assert.Contains("#message \"" + ZenroVik.Resources.Strings.StoreNotAvailable + "\"", dialog);
                Assert.Contains("D/Billing: stopped" + Environment.NewLine + "D/Billing: started", output.ToString().Substring(before));
                host.Tap("button1");
                Assert.DoesNotContain("#message", host.Screen());

                // Reported as already owned: every package unlocked, the app Full.
                PaymentManager.TestStore.Unavailable = false;
                PaymentManager.TestStore.NextPurchase = PaymentError.ItemAlreadyOwned;
                host.Wait(300);
                before = output.ToString().Length;
                host.Tap("SongCarouselView");
                Assert.Contains("Analytics: LogEvent OnPurchaseError {error=ItemAlreadyOwned}" + Environment.NewLine + "Analytics: SetUserProperty appType=Full", output.ToString().Substring(before));
                var application = (ZenroVikApplication)host.Application;
                Assert.True(application.SimplePackageManager.IsAppUnlocked);
                Assert.All(application.SimplePackageManager.PackageManager.Cast<ZenroVik.Deployment.Package>(), package => Assert.True(package.IsUnlocked));

                // Locked again, a purchase that goes through unlocks, and the song then opens.
                Looper.RunOnMainAndWait(() => application.SimplePackageManager.SetIsUnlockStateAllPackages(false));
                PaymentManager.TestStore.NextPurchase = null;
                host.Wait(300);
                before = output.ToString().Length;
                host.Tap("SongCarouselView");
                Assert.Contains("Analytics: LogEvent BuyUpgradeSuccess" + Environment.NewLine + "Analytics: SetUserProperty appType=Full", output.ToString().Substring(before));
                Assert.True(application.SimplePackageManager.IsAppUnlocked);
                // A formerly locked song, the duet of Counting Songs, then opens and plays.
                host.Back();
                Until(host, () => !host.Screen().Contains("scroll="));
                host.TapAt(1150, 380);
                Until(host, () => host.Screen().Contains("image=category_18 @300,40 "));
                before = output.ToString().Length;
                host.Tap("CategorieCarouselView");
                Until(host, () => host.Screen().Contains("scroll=0,454"));
                host.Tap("SongCarouselView");
                Until(host, () => host.Screen().Contains("desc=\"KaraokePlayerTitle\""));
                Assert.Contains("#title \"THREE BLIND MICE\"", host.Screen());
                Until(host, () => host.Screen().Contains("\"THREE BLIND MICE, THREE BLIND MICE,\""));
                host.Wait(1500);
                host.Tap("imageButtonControlPlayerBack");
                Assert.Contains("Analytics: LogEvent Play {songId=762, appType=Full, durationPlay=", output.ToString().Substring(before));
                Assert.DoesNotContain("GetProduct", output.ToString().Substring(before));
                host.Background();
            }
            finally
            {
                Console.SetOut(console);
                PaymentManager.TestStore.Reset();
            }
        }

        private static void Until(AndroidHost.Host host, Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < Timeout, "timed out");
                host.Wait(100);
            }
        }
    }
}
