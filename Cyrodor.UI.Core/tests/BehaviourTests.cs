/*
 * xUnit tests for the shared page behaviours, driving them through small subclasses that record
 * every platform hook into a string log. Each test builds a page with its behaviours and a shared
 * model, calls the page lifecycle (CreateView, Resume, Pause, Destroy) and then checks the order
 * of the logged hooks and of the pages' own lifecycle logs. Together they pin down when list,
 * loading, pager, split, selector, keyboard and grid behaviours act on model changes, and that
 * they stop once the page is destroyed. The helper subclasses only log, so the base behaviours
 * decide every order that is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Behaviour.ListBehaviour;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Xunit;

namespace Cyrodor.UI.Core.Tests
{
    public class BehaviourTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty log and its
        /// own model.
        /// </summary>
        private readonly List<string> log = new List<string>();
        private readonly TestModel model = new TestModel { Threads = new TestQueue() };

        [Fact]
        public void ListPageShowsEachNewItemListOfItsModel()
        {
            var list = new TestList();
            var changes = new List<IReadOnlyStingrayList<ICellModel>>();
            // The callback receives the old and the new list; only the old one is kept, to check
            // what was replaced.
            var page = new TestPage(model, new ListBehaviour(list) { UpdateListAction = (old, value) => changes.Add(old) });

            page.CreateView();
            Assert.Equal(new[] { "view", "behaviours", "setup", "bind" }, page.Log);
            // Creating the view hands the model's current list to the native list exactly once.
            Assert.Same(model.ItemList, list.Updates.Single());

            var items = new StingrayList<ICellModel>();
            var first = model.ItemList;
            // Replacing the list pushes the new list and passes the previous one to
            // UpdateListAction.
            model.ItemList = items.AsReadOnly();
            Assert.Same(model.ItemList, list.Updates.Last());
            Assert.Same(first, changes.Last());

            items.Add(null);
            // Adding to the current list pushes again: one update at creation, one for the
            // replacement, one for the add.
            Assert.Equal(3, list.Updates.Count);

            page.Destroy();
            model.ItemList = new StingrayList<ICellModel>().AsReadOnly();
            items.Add(null);
            // After Destroy neither a new list nor an added item reaches the native list, so the
            // count stays at 3.
            Assert.Equal(3, list.Updates.Count);
        }

        [Fact]
        public void LoadingBehaviourFollowsTheModelStatus()
        {
            var loading = new TestLoading(log);
            // The context is set before the page exists, and it is applied when the loader is
            // created.
            loading.SetContext("parent", LoadingBackgroundColor.WhiteOpaque, LoadingSpinnerColor.Light);
            var page = new TestPage(model, loading);

            page.CreateView();
            model.Status = LoadingStatus.Loading;
            model.Status = LoadingStatus.Done;

            // The loader is made and coloured before the first status report, whose old value is
            // null and prints as empty.
            Assert.Equal(new[] { "loader in parent", "background WhiteOpaque", "spinner Light", " -> Unsetted", "Unsetted -> Loading", "Loading -> Done" }, log);
        }

        [Fact]
        public void PagersBuildAPagePerPageableAndSwitchOnSwipe()
        {
            var header = new TestPagerHeader();
            var pager = new TestHorizontalPager(model, header, log);
            var page = new TestPage(model, pager);
            var pageables = new StingrayList<IPageable>();
            pageables.Add(new TestModel("a"));
            pageables.Add(new TestModel("b"));

            page.CreateView();
            // Pages arrive only after the page has resumed, so the pager must resume the current
            // sub-page itself.
            page.Resume();
            model.Pages = pageables.AsReadOnly();
            Assert.Same(model, header.Data);
            // For each pageable the native view comes before its created callback; the all-created
            // hook fires once, at the end.
            Assert.Equal(new[] { "native a", "created a", "native b", "created b", "all created" }, log);
            Assert.Equal(0, header.CurrentPage);
            Assert.True(header.AnimatePageIndicator);
            // The declaration is the first statement with a number that can carry a comment here;
            // the sub-pages are read by index from the pager.
            TestPage first = pager.Page(0), second = pager.Page(1);
            Assert.Equal(new[] { "view", "behaviours", "setup", "bind", "resume" }, first.Log);

            // A swipe pauses the page being left and resumes the one reached.
            header.Swipe(1);
            Assert.Equal("pause", first.Log.Last());
            Assert.Equal("resume", second.Log.Last());

            // A new pageable rebuilds every page.
            pageables.Add(new TestModel("c"));
            Assert.Contains("destroy", first.Log);
            // The page on screen is paused before it is destroyed.
            Assert.Equal(new[] { "pause", "destroy" }, second.Log.Skip(second.Log.Count - 2));
            // After the rebuild, the new first page is the one resumed.
            Assert.Equal("resume", pager.Page(0).Log.Last());

            var vertical = new TestVerticalPager(model, new TestPagerHeader(), log);
            // Shares the model, so it starts with the three pageables a, b and c set above.
            new TestPage(model, vertical).CreateView();
            log.Clear();
            vertical.SetCurrentPage(2);
            // Moving to page 2 removes the page shown, a, before adding c.
            Assert.Equal(new[] { "remove a", "add c" }, log);
        }

        [Fact]
        public void SplitPageSwapsItsDetailPage()
        {
            var main = new TestPage(model);
            var detail = new TestPage(new TestModel("d1")) { PageID = "d1" };
            var split = new TestSplit(log) { MainPage = main, DetailPage = detail };

            split.OnCreate();
            // Parameters and containers come first, then the main page, then the detail page's
            // native view and placement, and the resize runs last.
            Assert.Equal(new[] { "parameters", "containers", "main into main-container", "detail-container holds d1", "d1 into detail-container", "resize" }, log);
            Assert.Equal("view", detail.Log.First());

            log.Clear();
            var next = new TestPage(new TestModel("d2")) { PageID = "d2" };
            split.SetDetailPage(next, true);
            // The first four entries come from creation, so only a pause and a destroy reached the
            // old detail page.
            Assert.Equal(new[] { "pause", "destroy" }, detail.Log.Skip(4));
            // The container is cleaned before the new detail page is placed; "animate" appears
            // because true was passed.
            Assert.Equal(new[] { "clean detail-container", "detail-container holds d2", "d2 into detail-container", "animate" }, log);
            Assert.Equal("resume", next.Log.Last());

            // The detail side may be emptied.
            split.SetDetailPage(null, false);
            Assert.Equal("destroy", next.Log.Last());
            // With null no new page is built and the old one is still destroyed.
            Assert.Null(split.DetailPage);
        }

        [Fact]
        public void ViewSelectorExpandsOnePageAtATime()
        {
            var views = new List<TestSelectorView>();
            var pages = new List<TestPage>();
            var selector = new TestSelector(model, views, pages, log);
            var selectables = new StingrayList<ISelectable>();
            selectables.Add(new TestModel("rock"));
            selectables.Add(new TestModel("pop"));

            new TestPage(model, selector).CreateView();
            model.Views = selectables.AsReadOnly();
            // One selector view per selectable, labelled with its text in list order.
            Assert.Equal(new[] { "rock", "pop" }, views.Select(view => view.Text));
            // Pages are created and bound but not resumed until selected.
            Assert.All(pages, page => Assert.Equal("bind", page.Log.Last()));
            Assert.Equal(new[] { "selector 0", "selector 1" }, log);

            log.Clear();
            views[1].Click();
            // Tapping a collapsed view expands its page and resumes it.
            Assert.Equal("resume", pages[1].Log.Last());
            views[0].Click();
            Assert.Equal("pause", pages[1].Log.Last());
            // A tap on another view while one is expanded only collapses: page 1 is removed and
            // paused, and page 0 is not expanded.
            Assert.Equal(new[] { "expand 1", "remove selected", "animate in" }, log);

            // A page still expanded when the app comes back is collapsed by the next tap.
            views[1].Click();
            selector.Pause();
            selector.Resume();
            log.Clear();
            views[0].Click();
            // Again no "expand" entry: the tap after Pause and Resume only collapses the page.
            Assert.Equal(new[] { "remove selected", "animate in" }, log);

            selector.Destroy();
            // Destroying the selector reaches every page it built.
            Assert.All(pages, page => Assert.Equal("destroy", page.Log.Last()));
        }

        [Fact]
        public void PagePassesItsLifecycleToBehavioursAndModel()
        {
            var keyboard = new TestKeyboard(log);
            var grid = new TestGrid(log);
            var page = new TestPage(model, keyboard, grid);

            page.CreateView();
            page.Pause();
            page.Resume();
            page.Destroy();

            // Across the whole lifecycle the keyboard is dismissed once and never shown, and the
            // grid is destroyed once.
            Assert.Equal(new[] { "dismiss keyboard", "grid destroyed" }, log);
            // Pause and Resume are forwarded to the model, and Destroy reaches it as a release.
            Assert.Equal(new[] { "pause", "resume", "release" }, model.Lifecycle);
        }

        private class TestLoading : LoadingBaseBehaviour
        {
            private readonly List<string> log;

            public TestLoading(List<string> log) => this.log = log;

            /// <summary>
            /// ParentView is the first value given to SetContext.
            /// </summary>
            protected override void CreateLoader() => log.Add("loader in " + ParentView);

            protected override void OnStatusChanged(LoadingStatus? old, LoadingStatus? value) => log.Add(old + " -> " + value);

            protected override void SetBackgroundColor() => log.Add("background " + BackgroundColor);

            protected override void SetSpinnerColor() => log.Add("spinner " + Color);
        }

        private class TestHorizontalPager : PagerBaseHorizontalBehaviour
        {
            private readonly List<string> log;

            public TestHorizontalPager(IMultiplePageable model, IPagerHeaderView header, List<string> log)
                : base(model, pageable => new TestPage((ViewModel)pageable))
            {
                PagerHeaderView = header;
                this.log = log;
            }

            public TestPage Page(int index) => (TestPage)Pages[index];

            protected override void CreateNativeView(StingrayPage page) => log.Add("native " + ((IPageable)page.ViewModel).ModelId);

            protected override void OnSubPagesCreated() => log.Add("all created");

            protected override void OnSubViewCreated(StingrayPage view, int index) => log.Add("created " + ((IPageable)view.ViewModel).ModelId);
        }

        private class TestVerticalPager : PagerBaseVerticalBehaviour
        {
            private readonly List<string> log;

            public TestVerticalPager(IMultiplePageable model, IPagerHeaderView header, List<string> log)
                : base(model, pageable => new TestPage((ViewModel)pageable))
            {
                PagerHeaderView = header;
                this.log = log;
            }

            protected override void AddPage(StingrayPage page) => log.Add("add " + ((IPageable)page.ViewModel).ModelId);

            protected override void CreateNativeView(StingrayPage page)
            {
            }

            protected override void RemovePage(StingrayPage page)
            {
                // The first page change removes no page.
                if (page != null) log.Add("remove " + ((IPageable)page.ViewModel).ModelId);
            }
        }

        private class TestSplit : SplitPageBaseBehaviour
        {
            private readonly List<string> log;

            public TestSplit(List<string> log) => this.log = log;

            /// <summary>
            /// The main page has no PageID, so it is logged as "main".
            /// </summary>
            protected override void AddPageToContainer(object pageContainer, IStingrayPage page) => log.Add((page.PageID ?? "main") + " into " + pageContainer);

            protected override void AnimateDetailPage() => log.Add("animate");

            protected override void CleanPageContainer(object pageContainer) => log.Add("clean " + pageContainer);

            protected override object CreateNativeView(object pageContainer, string pageId)
            {
                log.Add(pageContainer + " holds " + pageId);
                // The returned object combines container and id.
                return pageContainer + "/" + pageId;
            }

            protected override void CreatePageContainer()
            {
                log.Add("containers");
                MainContainerObject = "main-container";
                DetailContainerObject = "detail-container";
            }

            /// <summary>
            /// Reports every container as hidden.
            /// </summary>
            protected override bool PageContainerHidden(object pageContainer) => true;

            protected override void ResizeMainView() => log.Add("resize");

            protected override void SetParameters() => log.Add("parameters");
        }

        private class TestSelector : ViewSelectorBaseBehaviour
        {
            private readonly List<string> log;

            public TestSelector(IMultipleSelectable model, List<TestSelectorView> views, List<TestPage> pages, List<string> log)
                : base(model,
                    () => { var view = new TestSelectorView(); views.Add(view); return view; },
                    selectable => { var page = new TestPage((ViewModel)selectable); pages.Add(page); return page; })
            {
                this.log = log;
            }

            protected override void AddSelectorViewToContainer(IStingrayViewSelector selectorView, int index) => log.Add("selector " + index);

            protected override void AnimateSelectorViewsIn() => log.Add("animate in");

            protected override void ExpandSelectedPage(int pageIndex) => log.Add("expand " + pageIndex);

            protected override void RemoveSelectedPageFromContainer() => log.Add("remove selected");
        }

        private class TestKeyboard : KeyboardBaseBehaviour
        {
            private readonly List<string> log;

            public TestKeyboard(List<string> log) => this.log = log;

            public override void DismissKeyboard() => log.Add("dismiss keyboard");

            public override void ShowKeyboard(int responderIndex) => log.Add("show keyboard");
        }

        private class TestGrid : GridBaseBehaviour
        {
            private readonly List<string> log;

            public TestGrid(List<string> log) => this.log = log;

            /// <summary>
            /// Replaces the base Destroy with logging only.
            /// </summary>
            public override void Destroy() => log.Add("grid destroyed");
        }
    }
}
