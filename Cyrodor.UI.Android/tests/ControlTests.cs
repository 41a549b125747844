/*
 * Drives the Android controls on the main thread through Host.OnMain and checks what they show and
 * when their actions run. The list test builds a page with the NavigationTests helpers and gives
 * its model a list of cells, then reads the rows the adapter builds. The other tests build
 * controls directly and tap them. Where animation, layout or an image load finishes later, the
 * tests wait with Host.WaitUntil or Host.Settle and then check on the main thread again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Caches;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.List;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour.ListBehaviour;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Xunit;
using static Cyrodor.UI.Android.Tests.NavigationTests;

namespace Cyrodor.UI.Android.Tests
{
    public class ControlTests
    {
        [Fact]
        public void RetainListView_ShowsTheModelItemsAndPassesClicksToThem()
        {
            var clicked = new List<string>();
            var model = new TestModel();
            var adapter = new StingrayListAdapter();
            StingrayRetainListView list = null;
            var page = new TestPage
            {
                ViewModel = model,
                CreateView = p => p.Root.AddView(list = new StingrayRetainListView(Host.Activity) { DividerHeight = 1, Adapter = adapter }),
                CreateBehaviour = p => new ListBehaviour(list)
            };
            // Resume runs CreateView and CreateBehaviour, which puts the list and its behaviour in
            // place before the model is filled.
            Host.OnMain(() => Controller(page).Resume());
            Host.OnMain(() =>
            {
                // The rows stand in a container inside the list's content frame.
                var rows = (ViewGroup)((ViewGroup)list.GetChildAt(0)).GetChildAt(0);
                Assert.Equal(0, rows.ChildCount);
                var items = new StingrayList<ICellModel>();
                items.Add(new Cell("Volume", "10", clicked));
                items.Add(new Cell("Locked", "-", clicked) { IsEnabled = false });
                items.Add(new Cell("Repeat", "on", null));
                // Setting ItemList builds the rows at once.
                model.ItemList = items;

                // A row is followed by a 1 dp divider.
                Assert.Equal(6, rows.ChildCount);
                // Child 1 of a row holds its value text.
                Assert.Equal("10", ((TextView)Host.Child(rows, 0, 1)).Text);
                // A 1 dp divider is 2 px high on this host's display.
                Assert.Equal(2, rows.GetChildAt(1).LayoutParameters.Height);

                // Only an enabled row with an action reacts, and its action gets the row.
                Tap(rows.GetChildAt(0));
                // Row 2 is Locked, which is disabled, so the tap is ignored.
                Tap(rows.GetChildAt(2));
                // Position 2 is Repeat, which has no action, so nothing happens.
                adapter.OnClick(rows.GetChildAt(4), 2);
                Assert.Equal(new[] { "Volume" }, clicked);
                Assert.Same(rows.GetChildAt(0), ((Cell)items[0]).Sender);

                // A change of the list rebuilds every row.
                items.Add(new Cell("Shuffle", "off", clicked));
                Assert.Equal(8, rows.ChildCount);
                Assert.Equal("Shuffle", ((TextView)Host.Child(rows, 6, 0)).Text);
                model.ItemList = new StingrayList<ICellModel>();
                Assert.Equal(0, rows.ChildCount);

                // A list that never got an adapter is disposed all the same.
                new StingrayRetainListView(Host.Activity).Dispose();
            });
        }

        [Fact]
        public void TextControls_FilterTheirTextAndReportEdits()
        {
            Host.OnMain(() =>
            {
                var edit = new StingrayEditText(Host.Activity);
                // The length filter keeps only the first 5 characters.
                edit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(5) });
                var plainEdits = 0;
                object sender = null;
                edit.SetAfterTextChanged(() => plainEdits++);
                ((IStingrayEditText)edit).Text = "karaoke";
                Assert.Equal("karao", edit.Text);
                Assert.Equal(1, plainEdits);

                // The action with arguments, once set, replaces the plain one.
                edit.SetAfterTextChanged((s, e) => sender = s);
                edit.Text = "sing";
                Assert.Same(edit, sender);
                Assert.Equal(1, plainEdits);

                // Back reaches the keyboard unless a dismiss action takes it.
                var back = new KeyEvent(KeyEventActions.Down, Keycode.Back);
                // With no dismiss action, Back goes on to the keyboard.
                Assert.False(edit.OnKeyPreIme(Keycode.Back, back));
                var dismissed = 0;
                edit.OnKeyboardDismiss = () => dismissed++;
                Assert.True(edit.OnKeyPreIme(Keycode.Back, back));
                Assert.True(edit.OnKeyPreIme(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)));
                // The press and the release are both taken, but the dismiss action runs only once
                // for the pair.
                Assert.Equal(1, dismissed);

                // The element id is kept only when test ids are enabled.
                var text = new StingrayTextView(Host.Activity) { TextValue = "Title", ElementId = "title" };
                Assert.Equal("Title", text.Text);
                // Test ids are off in this host, so the element id is dropped.
                Assert.Null(text.ElementId);
                text.VisibilityState = Visibility.Invisible;
                Assert.Equal(ViewStates.Invisible, text.Visibility);
            });
        }

        [Fact]
        public void Toggles_RunTheirActionOnTapsOnly()
        {
            Host.OnMain(() =>
            {
                var switchChanges = 0;
                var aSwitch = new StingraySwitch(Host.Activity);
                aSwitch.SetClickAction(() => switchChanges++);
                // A second SetClickAction replaces the first, so only the +10 action runs.
                aSwitch.SetClickAction(() => switchChanges += 10);
                Tap(aSwitch);
                Assert.True(aSwitch.Checked);
                // A change made in code does not run the action, so the count stays at 10.
                aSwitch.SetChecked(false);
                Assert.False(aSwitch.Checked);
                Assert.Equal(10, switchChanges);

                var title = new TextView(Host.Activity);
                var description = new TextView(Host.Activity);
                var toggleView = new StingraySwitch(Host.Activity);
                // The toggle wraps a title view, a description view and a switch.
                var toggle = new StingrayToggle(title, description, toggleView) { TitleText = "Alarm" };
                var toggleClicks = 0;
                toggle.SetClickAction(() => toggleClicks++);
                Tap(toggleView);
                Assert.True(toggle.Checked);
                // Disabling the toggle also disables its title and makes later taps do nothing.
                toggle.Enabled = false;
                Tap(toggleView);
                Assert.Equal(1, toggleClicks);
                Assert.False(title.Enabled);
                // Visibility applies to the switch only; the title stays visible.
                toggle.VisibilityState = Visibility.Gone;
                Assert.Equal(ViewStates.Gone, toggleView.Visibility);
                Assert.Equal(ViewStates.Visible, title.Visibility);
                Assert.Equal("Alarm", title.Text);

                var segments = new StingraySegmentedControls(Host.Activity);
                var buttons = Enumerable.Range(0, 3).Select(i => new StingraySegmentedControlButton(Host.Activity) { Text = "S" + i }).ToArray();
                foreach (var button in buttons)
                    segments.AddView(button);
                // -1 means no segment is selected yet.
                Assert.Equal(-1, segments.SelectedIndex);
                var segmentChanges = 0;
                segments.SetClickAction(() => segmentChanges++);
                // Selecting in code does not run the action.
                segments.SelectSegment(2);
                Assert.Equal(2, segments.SelectedIndex);
                Assert.Equal(0, segmentChanges);
                // A tap selects segment 0, unchecks segment 2 and runs the action once.
                Tap(buttons[0]);
                Assert.Equal(0, segments.SelectedIndex);
                Assert.False(buttons[2].Checked);
                Assert.Equal(1, segmentChanges);
            });
        }

        [Fact]
        public void TimerPicker_ReportsTheTimeChosenInItsDialog()
        {
            TimeSpan? chosen = null;
            Host.OnMain(() =>
            {
                var picker = new StingrayTimerPicker { TimerSetDelegate = time => chosen = time };
                // The picker stays hidden until AddToParent shows its dialog.
                Assert.Equal(Visibility.Gone, picker.VisibilityState);
                picker.SetTitle("Sleep timer");
                // Only hours and minutes count.
                picker.SetTime(new TimeSpan(1, 1, 30, 59));
                // The dialog is shown with no parent view.
                picker.AddToParent(null);
                Assert.Equal(Visibility.Visible, picker.VisibilityState);

                // The dialog is the last window shown, and its title is at the child path 0, 0, 0
                // of the decor view.
                var window = Window.Showing.Last().DecorView;
                Assert.Equal("Sleep timer", ((TextView)Host.Child(window, 0, 0, 0)).Text);
                // Button1 is the dialog's positive button. Clicking it reports the chosen time and
                // hides the picker.
                window.FindViewById<Button>(global::Android.Resource.Id.Button1).PerformClick();
                // The 1 day and 59 seconds are dropped: 1 hour and 30 minutes give 90 minutes.
                Assert.Equal(TimeSpan.FromMinutes(90), chosen);
                Assert.Equal(Visibility.Gone, picker.VisibilityState);

                picker.VisibilityState = Visibility.Visible;
                picker.VisibilityState = Visibility.Invisible;
                // Invisible is stored as Gone.
                Assert.Equal(Visibility.Gone, picker.VisibilityState);
            });
        }

        [Fact]
        public void ScalingScrollView_ScalesItsContentAndFollowsWithTheScroll()
        {
            // The listener records each scale it is told about.
            var listener = new ScaleListener();
            var content = Host.OnMain(() => new View(Host.Activity));
            var scroll = Host.OnMain(() =>
            {
                Host.Container.RemoveAllViews();
                var view = new StingrayScalingScrollView(Host.Activity);
                view.AddView(content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 2000));
                view.AddScaleAnimationUpdateListener(listener);
                Host.Container.AddView(view);
                return view;
            });
            // Settle lets layout finish, so the view has its height before it scrolls.
            Host.Settle();
            Host.OnMain(() =>
            {
                Assert.Same(content, scroll.ViewToScale);
                scroll.ScrollTo(0, 900);
                // Half of the 2000 px goes, so the scroll moves up 1000 px, no further than 0.
                scroll.ScaleTo(0.5f, 100);
            });
            // Once the animation ends, the content frame is laid out at the scaled height.
            Host.WaitUntil(() => scroll.CurrentScale == 0.5f && scroll.ScrollY == 0 && content.ScaleY == 0.5f && ((View)content.Parent).Height == 1000);
            // The scale moves in more than one step, and the last step lands on the target.
            Assert.True(listener.Scales.Count > 1);
            Assert.Equal(0.5f, listener.Scales.Last());

            // From half scale to 0.4, a tenth of the 2000 px goes: the scroll moves up 200 px from
            // the end of the 1000 px now laid out in the 720 px high view.
            Host.OnMain(() =>
            {
                scroll.ScrollTo(0, 1000);
                // At half scale the content is 1000 px, so the scroll stops at 1000 - 720 = 280.
                Assert.Equal(280, scroll.ScrollY);
                scroll.ScaleTo(0.4f, 100);
            });
            Host.WaitUntil(() => scroll.CurrentScale == 0.4f);
            Host.Settle();
            // 280 - 200 = 80, which is also the new limit, 800 - 720.
            Assert.Equal(80, Host.OnMain(() => scroll.ScrollY));

            // A new scale while one runs takes over from it, and the end of the first one leaves
            // the new one running.
            Host.OnMain(() =>
            {
                scroll.ScaleTo(0.5f, 100);
                scroll.ScaleTo(0.75f, 200);
            });
            Host.WaitUntil(() => scroll.CurrentScale == 0.75f && content.ScaleY == 0.75f);
        }

        [Fact]
        public void SquareViews_LoadTheirImageThroughTheCache()
        {
            using (var server = new TestServer())
            {
                // The server counts hits for each path.
                server.Set("cover.png", TestServer.Png(64, 32));
                server.Set("other.png", TestServer.Png(8, 8));
                var cache = new AndroidImageCache();
                cache.Initialize(10, Host.Threads);
                var loaded = 0;
                var view = Host.OnMain(() => new CyrodorSquareAsyncImageView(Host.Activity) { Cache = cache });
                Host.OnMain(() => view.LoadImage(server.Uri("cover.png"), () => loaded++));
                // The callback runs once the first load has set the image.
                Host.WaitUntil(() => loaded == 1);

                var answered = new List<string>();
                Host.OnMain(() =>
                {
                    Assert.Equal(64, ((BitmapDrawable)view.Drawable).Bitmap.Width);
                    // A cached image is set before LoadImage returns.
                    view.LoadImage(server.Uri("cover.png"), () => loaded++);
                    Assert.Equal(2, loaded);
                    // The second load came from the cache, so the server saw only one request.
                    Assert.Equal(1, server.Hits("cover.png"));

                    // A failed load leaves the view cleared; a cancelled one never sets it.
                    view.LoadImage(server.Uri("missing.png"), () => loaded++);
                    // The test waits for the answer to this second request before it checks the
                    // view.
                    cache.RequestItem(server.Uri("missing.png"), 0, data => answered.Add("missing"));
                });
                Host.WaitUntil(() => answered.Count == 1);
                Host.OnMain(() =>
                {
                    Assert.Null(view.Drawable);
                    view.LoadImage(server.Uri("other.png"), () => loaded++);
                    // Cancelling before the answer comes means the view is never set and the
                    // callback never runs.
                    view.CancelDelegate();
                    cache.RequestItem(server.Uri("other.png"), 0, data => answered.Add("other"));
                });
                Host.WaitUntil(() => answered.Count == 2);
                Host.OnMain(() =>
                {
                    Assert.Null(view.Drawable);
                    // Neither the failed load nor the cancelled one ran the callback.
                    Assert.Equal(2, loaded);

                    var spec = View.MeasureSpec.MakeMeasureSpec(120, MeasureSpecMode.Exactly);
                    var tall = View.MeasureSpec.MakeMeasureSpec(500, MeasureSpecMode.AtMost);
                    view.Measure(spec, tall);
                    // With an exact width of 120 and a height of at most 500, the view measures
                    // square at 120.
                    Assert.Equal(120, view.MeasuredHeight);
                    var loader = new StingrayLoader(Host.Activity) { VisibilityState = Visibility.Visible };
                    loader.Measure(spec, tall);
                    // The loader measures square the same way.
                    Assert.Equal(new[] { 120, 120 }, new[] { loader.MeasuredWidth, loader.MeasuredHeight });
                });
            }
        }

        /// <summary>
        /// Records each target scale from the animation updates and ignores the factor updates.
        /// </summary>
        private class ScaleListener : IOnScaleAnimationUpdateListener
        {
            public readonly List<float> Scales = new List<float>();

            public void ApplyScalingFactor(float currentScaleValue) { }

            public void OnScaleAnimationUpdate(float scaleTo, float duration) => Scales.Add(scaleTo);
        }

        private class Cell : ViewModel, ICellModel
        {
            /// <summary>
            /// The cell gets a primary action only when a list is given; the action stores the row
            /// it was called with and records the cell's name.
            /// </summary>
            public Cell(string name, string value, List<string> clicked)
            {
                (PropertyName, PropertyValue) = (name, value);
                if (clicked != null)
                {
                    PrimaryAction = sender =>
                    {
                        Sender = sender;
                        clicked.Add(name);
                    };
                }
            }

            public object Sender { get; private set; }
            public string Id { get; set; }
            public bool IsEnabled { get; set; } = true;
            public int ItemType { get; set; }
            public Action<object> PrimaryAction { get; set; }
            public string PropertyName { get; }
            public string PropertyValue { get; }
            public Action<object> SecondaryAction => null;

            /// <summary>
            /// The adapter can tell from this whether a tap on the row should do anything.
            /// </summary>
            public bool IsActionSet() => PrimaryAction != null;
        }
    }
}
