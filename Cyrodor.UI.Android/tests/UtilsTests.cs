/*
 * xUnit tests for the Android helpers, run on a device inside a hosted activity (Host). They cover
 * device-id generation and its stored fallback, batched shared preferences, activity tracking for
 * background and foreground transitions, small platform mappings, the box blur and the console
 * report of faulted tasks. Tests that swap process-wide state, such as the ObjectFactory provider
 * or Console.Out, restore it in finally blocks so later tests see the normal setup. Every
 * preferences test works on a freshly named preferences file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Cyrodor.UI.Android.API;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Android.Implementation;
using Cyrodor.UI.Android.Implementation.Monitor;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Xunit;

namespace Cyrodor.UI.Android.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void DeviceId_IsMadeOnceAndKeptInUserPreferences()
        {
            var preferences = Preferences();
            // With the real settings provider, the id comes from the platform setting and is a
            // GUID string.
            var fromAndroidId = new DeviceId { UserPreference = preferences }.GetId();
            Assert.True(Guid.TryParse(fromAndroidId, out _));
            Assert.Equal(fromAndroidId, new DeviceId { UserPreference = preferences }.GetId());
            // The android_id path stores nothing under the generated-id key; only the fallback
            // writes it.
            Assert.Equal("", preferences.GetString(DeviceId.KEY_GEN_DEVICE_ID, ""));
            // The test expects the real provider to return null for this key on the test device.
            Assert.Null(new SecureSettingProviderImpl().GetString("bluetooth_name"));

            // A device with the known broken android_id gets a random id, generated once.
            ObjectFactory.AddItem<ISecureSettingProvider>(() => new BrokenAndroidId());
            try
            {
                var generated = new DeviceId { UserPreference = preferences }.GetId();
                Assert.NotEqual(fromAndroidId, generated);
                Assert.Equal(generated, preferences.GetString(DeviceId.KEY_GEN_DEVICE_ID, ""));
                Assert.Equal(generated, new DeviceId { UserPreference = preferences }.GetId());
            }
            finally
            {
                // Puts the real provider back even when an assertion fails, so other tests still
                // read real settings.
                ObjectFactory.AddItem<ISecureSettingProvider>(() => new SecureSettingProviderImpl());
            }
        }

        [Fact]
        public void UserPreferences_WriteInBatchesAndFallBackOnOtherTypes()
        {
            var preferences = Preferences();
            // Writes after BeginChanges stay pending until ApplyChanges, as the 0 read just below
            // shows.
            preferences.BeginChanges();
            preferences.SetInt("plays", 3);
            preferences.SetBool("muted", true);
            preferences.SetString("name", "Kid");
            preferences.SetDate("last", new DateTime(2024, 5, 6, 7, 8, 9, 500));
            Assert.Equal(0, preferences.GetInt("plays", 0));
            // ApplyChanges reports success with true.
            Assert.True(preferences.ApplyChanges());

            Assert.Equal(3, preferences.GetInt("plays", 0));
            Assert.True(preferences.GetBool("muted", false));
            // The 500 ms written above is not read back: dates come back at whole-second
            // precision.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), preferences.GetDate("last", DateTime.MinValue));
            // Reading a key as another type than it was stored with gives the caller's default,
            // not an exception or a conversion.
            Assert.Equal(7, preferences.GetInt("name", 7));
            Assert.Equal("none", preferences.GetString("plays", "none"));
            Assert.Equal(DateTime.MinValue, preferences.GetDate("plays", DateTime.MinValue));

            preferences.BeginChanges();
            // Removal is also batched and takes effect on ApplyChanges.
            preferences.RemoveValue("name");
            preferences.ApplyChanges();
            Assert.Equal("none", preferences.GetString("name", "none"));
        }

        [Fact]
        public void ActivityMonitor_TellsTheApplicationWhenItGoesToTheBackground()
        {
            var application = new TestApplication();
            application.SetCurrentActivity(Host.Activity);
            // Only the current activity is removed, and only without one the app is in the background.
            application.RemoveCurrentActivity(new global::Android.Support.V4.App.FragmentActivity());
            // A different activity was "removed", so the current one is still set and no
            // background transition is reported.
            application.CheckForBackgroundApplication();
            Assert.False(ActivityMonitor.Instance.ApplicationInBackground);
            application.RemoveCurrentActivity(Host.Activity);
            application.CheckForBackgroundApplication();
            Assert.True(ActivityMonitor.Instance.ApplicationInBackground);
            application.SetCurrentActivity(Host.Activity);
            Assert.False(ActivityMonitor.Instance.ApplicationInBackground);
            // Exactly one transition each way: the first check reported nothing.
            Assert.Equal(new[] { "background", "foreground" }, application.Transitions);
            // Setting the current activity also publishes it, and the host's container, to the
            // shared services.
            Assert.Same(Host.Activity, ActivityService.Service.Activity);
            Assert.Same(Host.Container, FrameService.Service.ViewContainer);
        }

        [Fact]
        public void SmallUtilities_MapPlatformValues()
        {
            // The test expects no carrier to be reported here.
            Assert.Null(new SimInfo(Application.Context).SimCarrier);

            var view = new View(Host.Activity);
            foreach (var visibility in new[] { Visibility.Visible, Visibility.Invisible, Visibility.Gone })
            {
                AndroidVisibility.ApplyVisibilityToView(visibility, view);
                Assert.Equal(visibility, AndroidVisibility.GetViewVisibility(view));
            }
            // The loop ends on Gone, which must map to the native ViewStates.Gone.
            Assert.Equal(ViewStates.Gone, view.Visibility);

            var portrait = new DeviceConfigWrapper(new Configuration { Orientation = Orientation.Portrait, ScreenWidthDp = 360, ScreenHeightDp = 640 });
            Assert.Equal(DeviceOrientation.Portrait, portrait.Orientation);
            Assert.Equal(640, portrait.ScreenHeight);
            // Any orientation other than portrait, including Undefined, is reported as landscape.
            Assert.Equal(DeviceOrientation.Landscape, new DeviceConfigWrapper(new Configuration { Orientation = Orientation.Undefined }).Orientation);
            Assert.Throws<ArgumentNullException>(() => new DeviceConfigWrapper(null));
            // 360 dp giving 720 px means the test device runs at a density factor of 2.
            Assert.Equal(720f, AndroidUtils.ConvertDpToPixels(Host.Activity.Resources, 360));

            var path = System.IO.Path.Combine(Host.Activity.FilesDir.AbsolutePath, "utils.txt");
            File.Delete(path);
            // A missing file gives null rather than an exception.
            Assert.Null(Files.GetReadFileStream(path));
            File.WriteAllText(path, "a longer text");
            // Opening for writing truncates: the 13-character text is replaced by the single "k".
            using (var stream = Files.GetWriteFileStream(path))
                stream.Write(new byte[] { (byte)'k' }, 0, 1);
            Assert.Equal("k", File.ReadAllText(path));
        }

        [Fact]
        public void BitmapUtils_BlurSpreadsEachPixelOverItsRadius()
        {
            // Index 12 is the centre of the 5x5 image (row 2, column 2); every other pixel is
            // transparent black.
            var pixels = new int[25];
            pixels[12] = unchecked((int)0xFFFFFFFF);
            var blurred = BitmapUtils.Blur(Bitmap.CreateBitmap(pixels, 5, 5, Bitmap.Config.Argb8888), 1, Bitmap.Config.Argb8888);
            var result = new int[25];
            blurred.GetPixels(result, 0, 5, 0, 0, 5, 5);
            // 255 over 3 columns then 3 rows gives 28 on the 3x3 block around it; all is opaque.
            Assert.Equal(unchecked((int)0xFF1C1C1C), result[6]);
            // Index 18 is row 3, column 3, the far corner of the 3x3 block and so within radius 1.
            Assert.Equal(unchecked((int)0xFF1C1C1C), result[18]);
            // Index 0 lies outside the block: the colour stays 0 while alpha comes out opaque.
            Assert.Equal(unchecked((int)0xFF000000), result[0]);
            // A radius of 0 is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => BitmapUtils.Blur(blurred, 0, Bitmap.Config.Argb8888));

            // The filter is drawn into a new bitmap of the same size, leaving the input untouched.
            var copy = BitmapUtils.ApplyColorFilter(blurred, new ColorFilter());
            Assert.NotSame(blurred, copy);
            Assert.Equal(5, copy.Height);
        }

        [Fact]
        public void TaskValidation_ReportsOnlyFaultedTasksOnTheMainLooper()
        {
            var console = Console.Out;
            var output = new StringWriter();
            // The fatal report is written to the console, so Console.Out is swapped for a
            // StringWriter to capture it.
            Console.SetOut(output);
            try
            {
                TaskValidation.CheckIfTaskFaulted(Task.CompletedTask);
                // A cancelled task counts as not faulted and reports nothing.
                TaskValidation.CheckIfTaskFaulted(Task.FromCanceled(new System.Threading.CancellationToken(true)));
                // The report is posted to the main looper, so queued work must run before the
                // output is checked.
                Host.Settle();
                Assert.DoesNotContain("FATAL", output.ToString());
                TaskValidation.CheckIfTaskFaulted(Task.FromException(new IOException("disk full")));
                Host.Settle();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("FATAL EXCEPTION: main", output.ToString());
            Assert.Contains("disk full", output.ToString());
        }

        /// <summary>
        /// A new random file name per call keeps each test's preferences apart from the others and
        /// from earlier runs.
        /// </summary>
        private static AndroidUserPreferences Preferences()
        {
            var preferences = new AndroidUserPreferences();
            preferences.SetUserPreferences(Host.Activity.GetSharedPreferences("prefs-" + Guid.NewGuid().ToString("N"), FileCreationMode.Private));
            return preferences;
        }

        private class BrokenAndroidId : ISecureSettingProvider
        {
            /// <summary>
            /// Returns the same fixed value for every key.
            /// </summary>
            public string GetString(string key) => "9774d56d682e549c";
        }

        private class TestApplication : StingrayApplication
        {
            public readonly List<string> Transitions = new List<string>();

            /// <summary>
            /// Built through the JNI handle constructor with no Java handle.
            /// </summary>
            public TestApplication() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { }

            /// <summary>
            /// These tests need no view models.
            /// </summary>
            public override ViewModel CreateViewModel(string key, Type viewModelType) => null;

            protected override void OnEnterBackground() => Transitions.Add("background");

            protected override void OnEnterForeground() => Transitions.Add("foreground");
        }
    }
}
