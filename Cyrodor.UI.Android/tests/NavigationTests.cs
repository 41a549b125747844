/*
 * Checks the navigation root controller, the split view controller and two page behaviours by
 * building pages on the main thread and comparing the order of their lifecycle calls. Every Page
 * appends "id:event" to the shared static log, and Expect compares the log with an expected
 * sequence, then clears it. Controller wraps a page in a StingrayUIViewController, which is what
 * navigation pushes and pops. Tests that depend on animations settle or poll off the main thread,
 * then return to it to read view state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Behaviour;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using TweenEngine;
using Xunit;

namespace Cyrodor.UI.Android.Tests
{
    /// <summary>
    /// Pages shown as the app shows them: each in a StingrayUIViewController, on the main looper.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// Static so the nested Page classes can append to it without a reference to the test
        /// instance.
        /// </summary>
        private static readonly List<string> log = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so this clears entries left by the previous
        /// test.
        /// </summary>
        public NavigationTests() => log.Clear();

        [Fact]
        public void NavigationRootController_KeepsTheStackAndRunsEachPageLifecycle()
        {
            Host.OnMain(() =>
            {
                var navigation = new Navigation();
                var root = Controller(new Page("root"));
                // Navigation.GetAnimation always returns 0, so no transition runs and each
                // lifecycle step can be checked straight after the call.
                navigation.SetRoot(root, AnimationDirection.None);
                Expect("root:create", "root:resume");
                Assert.Same(root, navigation.TopController);
                Assert.True(root.IsCurrentlyVisible);

                var a = Controller(new PageA("a"));
                navigation.Push(a, false);
                // The new page is created before the page below is paused, and is resumed last.
                Expect("a:create", "root:pause", "a:resume");
                Assert.Same(a, navigation.TopController);
                // The covered page's view stays in the container but is hidden.
                Assert.Equal(ViewStates.Gone, root.DisplayObject.Visibility);
                Assert.True(navigation.EnableUserInteraction);

                navigation.Pop(false);
                // The popped page is paused and destroyed before the page below resumes, and its
                // view is removed from its parent.
                Expect("a:pause", "a:destroy", "root:resume");
                Assert.Same(root, navigation.TopController);
                Assert.Equal(ControllerState.Destroyed, a.State);
                Assert.Null(a.DisplayObject.Parent);
                Assert.Equal(ViewStates.Visible, root.DisplayObject.Visibility);

                // PopTo destroys every page above the first one of the type, and with excludeDest
                // that page too.
                var b = Controller(new PageA("b"));
                navigation.Push(b, false);
                navigation.Push(Controller(new PageB("c")), false);
                navigation.Push(Controller(new PageB("d")), false);
                log.Clear();
                navigation.PopTo(typeof(PageA), false, false);
                // Only d, the top page, is paused; c was already paused when d was pushed, so it
                // is only destroyed, and b resumes.
                Expect("d:pause", "d:destroy", "c:destroy", "b:resume");
                Assert.Same(b, navigation.TopController);
                Assert.False(navigation.IsAlreadyInStack(typeof(PageB)));
                // With excludeDest true, b, the first PageA, is removed too, leaving root on top.
                navigation.PopTo(typeof(PageA), false, true);
                Expect("b:pause", "b:destroy", "root:resume");

                // The root is never popped, and a new root replaces the whole stack.
                navigation.Pop(false);
                // Nothing is logged: popping with only the root left does nothing.
                Expect();
                Assert.Same(root, navigation.TopController);
                Assert.True(navigation.EnableUserInteraction);
                var next = Controller(new Page("next"));
                navigation.SetRoot(next, AnimationDirection.None);
                // The old root is paused and destroyed after the new one is created, so only the
                // new root's view stays in the container.
                Expect("next:create", "root:pause", "root:destroy", "next:resume");
                Assert.Equal(1, Host.Container.ChildCount);
                Assert.Same(next.DisplayObject, Host.Container.GetChildAt(0));
                // ContentDescription carries the page id.
                Assert.Equal("next", next.DisplayObject.ContentDescription);

                // A unique push, or one allowing a single instance, of the root's own type
                // replaces the root.
                var unique = Controller(new Page("unique"));
                // The root is a Page, so this unique push destroys it instead of stacking a second
                // Page.
                navigation.PushUnique(typeof(Page), unique, false, false);
                Expect("unique:create", "next:pause", "next:destroy", "unique:resume");
                Assert.Same(unique, navigation.TopController);
                var limited = Controller(new Page("limited"));
                // With a limit of 1 the existing Page is removed to make room, so the container
                // still holds a single child.
                navigation.PushLimitInstances(typeof(Page), limited, 1, false);
                Expect("limited:create", "unique:pause", "unique:destroy", "limited:resume");
                Assert.Same(limited, navigation.TopController);
                Assert.True(navigation.EnableUserInteraction);
                Assert.Equal(1, Host.Container.ChildCount);
            });
        }

        [Fact]
        public void SplitViewController_ShowsTheMainPageThenTheDetailPageBesideIt()
        {
            // Created on the main thread and returned, so the later OnMain blocks share this
            // navigation.
            var navigation = Host.OnMain(() => new Navigation());
            var split = Host.OnMain(() =>
            {
                var controller = new StingrayUISplitViewController();
                controller.CreateViewController(new Page("main"), null);
                navigation.SetRoot(controller, AnimationDirection.None);
                return controller;
            });
            // Settle lets layout run, so the container and split views have widths to compare.
            Host.Settle();
            var layout = (SplitLayout)split.DisplayObject;
            Host.OnMain(() =>
            {
                Expect("main:create", "main:resume");
                // Before any detail page exists, the detail container is gone and the main view
                // takes the whole container width.
                Assert.Equal(ViewStates.Gone, layout.DetailContainerView.Visibility);
                Assert.Equal(Host.Container.Width, layout.MainContainerView.Width);
                split.SetDetailPage(new Page("detail"), true);
                Expect("detail:create", "detail:resume");
            });

            // The main view shrinks to the fixed 300 dp (600 px at density 2) over 250 ms.
            Host.WaitUntil(() => layout.MainContainerView.Width == 600 && layout.DetailContainerView.Width == Host.Container.Width - 600);
            Host.OnMain(() =>
            {
                Assert.Equal(ViewStates.Visible, layout.DetailContainerView.Visibility);
                // Animating is false once both widths have reached their targets.
                Assert.False(layout.Animating);
                Assert.Equal("detail", layout.DetailContainerView.GetChildAt(0).ContentDescription);

                // A detail page shown in a visible container is swapped at once.
                split.SetDetailPage(new Page("detail2"), true);
                // The first detail page is paused and destroyed before the next one is created,
                // keeping a single child in the detail container.
                Expect("detail:pause", "detail:destroy", "detail2:create", "detail2:resume");
                Assert.Equal(1, layout.DetailContainerView.ChildCount);

                navigation.SetRoot(Controller(new Page("next")), AnimationDirection.None);
                // Replacing the root pauses both main and detail before destroying either, then
                // leaves the layout detached and empty.
                Expect("next:create", "main:pause", "detail2:pause", "main:destroy", "detail2:destroy", "next:resume");
                Assert.Null(layout.Parent);
                Assert.Equal(0, layout.ChildCount);
            });
        }

        [Fact]
        public void ViewSelectorBehaviour_StacksSelectorsAndExpandsTheTappedOne()
        {
            // Tweens run on the test's UI queue, so the selector animations below advance there.
            StingrayTweenSystem.GetTweenSystemInstance().UIThreadQueue = Host.Threads.Ui;
            var model = new TestModel { Views = new StingrayList<ISelectable>().AsReadOnly() };
            var subPages = new Dictionary<string, View>();
            // Builds each sub page around a label layout and keeps its view by title, so the test
            // can check its alpha, visibility and clickability.
            Func<ISelectable, StingrayPage> createSubPage = selectable =>
            {
                var subPage = new Page(selectable.Title) { NativeObject = CyrodorUIViewController.CreatePageLabelLayout(Host.Activity, selectable.Title) };
                subPages[selectable.Title] = (View)subPage.NativeObject;
                return subPage;
            };
            var page = new TestPage
            {
                ViewModel = model,
                CreateBehaviour = p => new ViewSelectorBehaviourAndroid(model, () => new CyrodorViewSelector(Host.Activity), createSubPage) { SelectorViewsContainer = p.Root }
            };
            Host.OnMain(() => new Navigation().SetRoot(Controller(page), AnimationDirection.None));
            Host.Settle();

            // The selectors share the laid-out page height: 720 px over 3 gives 240 each.
            Host.OnMain(() => model.Views = Selectables("s0", "s1", "s2"));
            Host.Settle();
            // The root's first three children are the selectors, in model order.
            var selectors = Host.OnMain(() => Enumerable.Range(0, 3).Select(i => (CyrodorViewSelector)page.Root.GetChildAt(i)).ToArray());
            Host.OnMain(() =>
            {
                Assert.Equal(new[] { 0f, 240f, 480f }, selectors.Select(s => s.GetY()));
                Assert.Equal("s1", selectors[1].Title.TextValue);
                Tap(selectors[1]);
                // The first tap creates all three sub pages, but only the tapped one resumes.
                Expect("s0:create", "s1:create", "s2:create", "s1:resume");
            });
            // Expanded state: s1 moves to the top, s0 moves up by its 240 px height, s2 fades out,
            // and s1's sub page becomes visible and clickable.
            Host.WaitUntil(() => selectors[1].GetY() == 0 && selectors[0].GetY() == -240 && selectors[2].Alpha == 0
                && subPages["s1"].Alpha == 1 && subPages["s1"].Clickable);
            Host.OnMain(() =>
            {
                // The faded selector cannot be tapped while s1 is expanded.
                Assert.False(selectors[2].Clickable);
                // A second tap on the expanded selector collapses it; its sub page is hidden at
                // once and paused.
                Tap(selectors[1]);
                Assert.Equal(ViewStates.Gone, subPages["s1"].Visibility);
                Expect("s1:pause");
            });
            // Collapsing restores the 0, 240, 480 positions and brings back s2's alpha and
            // clickability.
            Host.WaitUntil(() => selectors[0].GetY() == 0 && selectors[2].GetY() == 480 && selectors[2].Alpha == 1 && selectors[2].Clickable);
        }

        [Fact]
        public void LoadingBehaviour_ShowsTheLoaderWhileTheModelLoads()
        {
            // The loader view and the behaviour share this id; the container id is the next
            // integer.
            const int loaderId = 0x7f0a0001;
            var model = new TestModel();
            var page = new TestPage
            {
                ViewModel = model,
                CreateView = p => p.Root.AddView(new ProgressBar(Host.Activity) { Id = loaderId }),
                CreateBehaviour = p =>
                {
                    var loading = new LoadingBehaviourAndroid { LoaderResID = loaderId, LoaderContainerResID = loaderId + 1 };
                    // Binds the behaviour to the page root with a black-with-alpha background and
                    // a dark spinner.
                    loading.SetContext(p.Root, LoadingBackgroundColor.BlackWithAlpha, LoadingSpinnerColor.Dark);
                    return loading;
                }
            };
            Host.OnMain(() => new Navigation().SetRoot(Controller(page), AnimationDirection.None));
            Host.OnMain(() =>
            {
                var loader = page.Root.FindViewById(loaderId);
                Assert.Equal(ViewStates.Gone, loader.Visibility);
                Assert.Equal("#99000000", loader.Background.SourceName);
                model.Status = LoadingStatus.Loading;
                // Visibility follows the model status at once, within this same block.
                Assert.Equal(ViewStates.Visible, loader.Visibility);
                model.Status = LoadingStatus.Done;
                Assert.Equal(ViewStates.Gone, loader.Visibility);
            });
        }

        /// <summary>
        /// Each page needs its own controller before navigation can set or push it.
        /// </summary>
        internal static StingrayUIViewController Controller(IStingrayPage page)
        {
            var controller = new StingrayUIViewController();
            controller.CreateViewController(page, null);
            return controller;
        }

        /// <summary>
        /// Sends a down and then an up at the view's centre, which the view handles as a tap.
        /// </summary>
        internal static void Tap(View view)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, view.Width / 2f, view.Height / 2f, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, view.Width / 2f, view.Height / 2f, 0));
        }

        /// <summary>
        /// Compares the whole log, then clears it so the next call sees only new entries; a call
        /// with no arguments asserts that nothing was logged.
        /// </summary>
        private static void Expect(params string[] entries)
        {
            Assert.Equal(entries, log);
            log.Clear();
        }

        /// <summary>
        /// Acts as its own IEnableUserInteraction so the test can read the flag the controller
        /// sets; GetAnimation returns 0 for every direction.
        /// </summary>
        private class Navigation : StingrayNavigationRootController, IEnableUserInteraction
        {
            public Navigation() => UserInteraction = this;
            public bool EnableUserInteraction { get; set; }
            protected override int GetAnimation(AnimationDirection direction, bool inAnim) => 0;
        }

        /// <summary>
        /// Logs its lifecycle and shows its id.
        /// </summary>
        private class Page : StingrayPage
        {
            public Page(string id) => PageID = id;

            public override void Resume() { log.Add(PageID + ":resume"); base.Resume(); }

            public override void Pause() { log.Add(PageID + ":pause"); base.Pause(); }

            public override void Destroy() { log.Add(PageID + ":destroy"); base.Destroy(); }

            /// <summary>
            /// NativeObject is cast to ViewGroup, so a page must have a group view before its view
            /// is created.
            /// </summary>
            protected override void OnCreateView()
            {
                log.Add(PageID + ":create");
                ((ViewGroup)NativeObject).AddView(new TextView(Host.Activity) { Text = PageID });
            }
        }

        /// <summary>
        /// Differs from Page only by type, which PopTo and IsAlreadyInStack match on.
        /// </summary>
        private class PageA : Page
        {
            public PageA(string id) : base(id) { }
        }

        private class PageB : Page
        {
            public PageB(string id) : base(id) { }
        }

        /// <summary>
        /// Builds a read-only list of selectables in the order of the titles given.
        /// </summary>
        private static IReadOnlyStingrayList<ISelectable> Selectables(params string[] titles)
        {
            var list = new StingrayList<ISelectable>();
            foreach (var title in titles)
                list.Add(new Selectable { Title = title });
            return list.AsReadOnly();
        }

        /// <summary>
        /// ModelId is the title itself, and there is no image.
        /// </summary>
        private class Selectable : ViewModel, ISelectable
        {
            public Uri ImageUri => null;
            public string ModelId => Title;
            public string Title { get; set; }
        }
    }
}
