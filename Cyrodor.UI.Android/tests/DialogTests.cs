/*
 * Drives the Android toast factory, the popup dialog service and the rect animation against a live
 * activity, mostly inside Host.OnMain so that views are built on the main thread. The toast test
 * routes the factory's toasts into RecordingToast through ObjectFactory. The Toasts subclass fills
 * in a fixed bottom-anchored 2500 ms toast, so the recorded gravity, offset, duration and show or
 * cancel calls can be checked. The dialog test watches Window.Showing to see dialogs open and
 * close. Button callbacks go into a list that is checked once the main-thread block has run.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Animations;
using Cyrodor.UI.Android.API.PopupDialog;
using Cyrodor.UI.Android.API.Toasts;
using Cyrodor.UI.Android.Implementation.Monitor;
using Cyrodor.UI.Android.Implementation.Toasts;
using Cyrodor.UI.Core.Toast;
using Stingray.Utils.API;
using Xunit;
using Resource = Android.Resource;

namespace Cyrodor.UI.Android.Tests
{
    public class DialogTests
    {
        [Fact]
        public void ToastFactory_ShowsToastsOnTheCurrentActivityOnly()
        {
            // The wrapper is the seam over the platform toast, which keeps no gravity.
            ObjectFactory.Create<ToastImpl>();
            // Registering a lambda that returns this one instance means every toast the factory
            // builds writes into the same recorder, so counts such as Shows add up across calls.
            var shown = new RecordingToast();
            ObjectFactory.AddItem<IToastWrapper>(() => shown);
            var factory = new Toasts { ActivityMonitor = ActivityMonitor.Instance };
            ActivityMonitor.Instance.CurrentActivity = null;
            // With no current activity the factory returns null instead of a toast.
            Assert.Null(factory.Create(new ToastSettings()));

            ActivityMonitor.Instance.CurrentActivity = Host.Activity;
            Host.OnMain(() =>
            {
                var toast = factory.Create(new ToastSettings());
                toast.Show();
                // Anchor.Bottom from LoadSettings becomes bottom gravity filling the width, and
                // Offset 40 arrives as the y offset.
                Assert.Equal(GravityFlags.Bottom | GravityFlags.FillHorizontal, shown.Gravity);
                Assert.Equal(40, shown.YOffset);
                // 2500 ms is past the 2000 ms short limit, so it maps to the long length.
                Assert.Equal(ToastLength.Long, shown.Duration);
                Assert.Equal("Saved", ((TextView)shown.View).Text);

                // Android has two lengths: up to 2000 ms is short.
                toast.Duration = 2000;
                toast.Anchor = Anchor.Top;
                toast.Show();
                Assert.Equal(GravityFlags.Top | GravityFlags.FillHorizontal, shown.Gravity);
                Assert.Equal(ToastLength.Short, shown.Duration);
                // Two, because both Show calls reach the same shared recorder; the second one also
                // carried the new top gravity and short length.
                Assert.Equal(2, shown.Shows);
                toast.Cancel();
                Assert.True(shown.Cancelled);
            });
        }

        [Fact]
        public void PopupDialog_ShowsMessageAndInputDialogs()
        {
            var calls = new List<string>();
            var monitor = ActivityMonitor.Instance;
            // InvokeOnUiThread is given the test's UI thread call, so dialog work runs on the
            // thread the OnMain block uses.
            var dialogs = new AndroidPopupDialog { ActivityMonitor = monitor, InvokeOnUiThread = Host.Threads.Ui.Call };
            Host.OnMain(() =>
            {
                // Without an activity the dialog waits for the next one.
                var windows = Window.Showing.Count;
                monitor.CurrentActivity = null;
                dialogs.ShowDialog("Store", "Store not available", "Retry", () => calls.Add("retry"), "Close", () => calls.Add("close"));
                // The count is unchanged because the dialog was queued, not shown.
                Assert.Equal(windows, Window.Showing.Count);
                // Setting an activity releases the queued dialog, which becomes the last showing
                // window.
                monitor.CurrentActivity = Host.Activity;
                var dialog = Window.Showing.Last().DecorView;
                var message = dialog.FindViewById<TextView>(Resource.Id.Message);
                Assert.Equal("Store not available", message.Text);
                Assert.Equal(36, message.TextSize);
                // Button2 is the negative button; clicking it runs the close action and dismisses
                // the dialog, so the count returns to its starting value.
                dialog.FindViewById<Button>(Resource.Id.Button2).PerformClick();
                Assert.Equal(windows, Window.Showing.Count);

                // A positive button needs both a label and an action.
                dialogs.ShowDialog(null, "Saved", "OK", null, "Close", null);
                // OK has no action, so no positive button is made, and DismissLastDialog is what
                // closes this dialog.
                Assert.Null(Window.Showing.Last().DecorView.FindViewById(Resource.Id.Button1));
                dialogs.DismissLastDialog();
                Assert.Equal(windows, Window.Showing.Count);

                dialogs.ShowInputDialog("Name", "Kid", 4, "Done", "Cancel", text => calls.Add(text));
                dialog = Window.Showing.Last().DecorView;
                // The edit text is found by child position, so this path must change if the input
                // dialog's layout changes.
                var input = (EditText)Host.Child(dialog, 0, 0, 1);
                Assert.Equal("Kid", input.Text);
                input.Text = "Karaoke";
                // The limit of 4 cuts "Karaoke" to "Kara" before the Done callback sees it, as the
                // final assertion shows.
                dialog.FindViewById<Button>(Resource.Id.Button1).PerformClick();

                dialogs.ShowLoaderDialog(new Promise<StingrayVoid, StingrayVoid>());
                // Back at the starting count: Done closed the input dialog, and the loader with
                // its promise still pending adds no window.
                Assert.Equal(windows, Window.Showing.Count);
            });
            // Checked after OnMain returns; retry never fires because only the negative button was
            // clicked.
            Assert.Equal(new[] { "close", "Kara" }, calls);
        }

        [Fact]
        public void RectAnimation_MovesEachEdgeToItsDestination()
        {
            var box = new Box { AnimationRect = new Rect(0, 0, 100, 50) };
            var ended = false;
            Host.OnMain(() =>
            {
                var animation = new RectAnimation(box, new Rect(10, 20, 300, 250)) { Duration = 100 };
                // The start is taken when the animation is made.
                box.AnimationRect = new Rect(-50, -50, 0, 0);
                animation.AnimationEnd += (sender, e) => ended = true;
                Assert.True(animation.WillChangeBounds());
                // Runs on the container's main thread; AnimationEnd sets the flag the test thread
                // waits on.
                Host.Container.StartAnimation(animation);
            });
            // Polled from the test thread until the animation ends, so the rect read next is the
            // one the animation left.
            Host.WaitUntil(() => ended);
            Assert.Equal(new[] { 10, 20, 300, 250 }, new[] { box.AnimationRect.Left, box.AnimationRect.Top, box.AnimationRect.Right, box.AnimationRect.Bottom });
        }

        /// <summary>
        /// The animation reads and writes AnimationRect, and the test reads the final value back
        /// from it.
        /// </summary>
        private class Box : IRectAnimation
        {
            public Rect AnimationRect { get; set; }
        }

        /// <summary>
        /// Fills every toast with the same settings whatever ToastSettings holds, giving known
        /// values to assert.
        /// </summary>
        private class Toasts : ToastFactory
        {
            protected override void LoadSettings(IAndroidToast toast, ToastSettings settings)
            {
                toast.Anchor = Anchor.Bottom;
                toast.Duration = 2500;
                toast.Offset = 40;
                toast.View = new TextView(Host.Activity) { Text = "Saved" };
            }
        }

        /// <summary>
        /// Records each call the toast implementation makes instead of showing anything; SetGravity
        /// keeps only the gravity and the y offset.
        /// </summary>
        private class RecordingToast : IToastWrapper
        {
            public Toast Toast { get; set; }
            public View View { get; set; }
            public ToastLength Duration { get; set; }
            public GravityFlags Gravity { get; private set; }
            public int YOffset { get; private set; }
            public int Shows { get; private set; }
            public bool Cancelled { get; private set; }
            public void Cancel() => Cancelled = true;
            public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) => (Gravity, YOffset) = (gravity, yOffset);
            public void Show() => Shows++;
        }
    }
}
