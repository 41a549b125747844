/*
 * Test doubles for the UI core. TestModel implements every behaviour interface on one ViewModel,
 * so a single object can drive list, loading, paging and selection behaviours, and it records each
 * Pause, Resume and Release call in Lifecycle. TestPage holds a model and the behaviours it is
 * built with, and it logs each page hook and lifecycle call so a test can assert the order in
 * which the base page makes them. TestList, TestPagerHeader and TestSelectorView implement view
 * interfaces by keeping what they are given: list updates, pageable data, or a selector's title
 * and click action. TestPagerHeader also lets a test raise PageChanged by calling Swipe.
 */
using System;
using System.Collections.Generic;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Tests
{
    /// <summary>
    /// One view model for every behaviour: each property reports its changes.
    /// </summary>
    class TestModel : ViewModel, IListable<ICellModel>, ILoadable, IMultiplePageable, IMultipleSelectable, IPageable, ISelectable
    {
        /// <summary>
        /// Each list starts as an empty read-only view, so a behaviour that reads ItemList, Pages
        /// or Views before a test sets them gets zero items rather than null.
        /// </summary>
        private IReadOnlyStingrayList<ICellModel> itemList = new StingrayList<ICellModel>().AsReadOnly();
        private IReadOnlyStingrayList<IPageable> pages = new StingrayList<IPageable>().AsReadOnly();
        private LoadingStatus status;
        private IReadOnlyStingrayList<ISelectable> views = new StingrayList<ISelectable>().AsReadOnly();

        public TestModel(string id = "model")
        {
            ModelId = id;
        }

        public List<string> Lifecycle { get; } = new List<string>();

        public string EmptyListItemText => "";

        /// <summary>
        /// The address is built from ModelId, so models with different ids give different image
        /// URIs.
        /// </summary>
        public Uri ImageUri => new Uri("http://127.0.0.1/" + ModelId + ".png");

        public string ModelId { get; }

        public string Title => ModelId;

        public IReadOnlyStingrayList<ICellModel> ItemList
        {
            get => itemList;
            // Each setter stores the value and then calls NotifyPropertyChanged with its own
            // property name. There is no equality check here, so setting the same value again
            // still raises a change.
            set { itemList = value; NotifyPropertyChanged(nameof(ItemList)); }
        }

        public IReadOnlyStingrayList<IPageable> Pages
        {
            get => pages;
            set { pages = value; NotifyPropertyChanged(nameof(Pages)); }
        }

        public LoadingStatus Status
        {
            get => status;
            set { status = value; NotifyPropertyChanged(nameof(Status)); }
        }

        public IReadOnlyStingrayList<ISelectable> Views
        {
            get => views;
            set { views = value; NotifyPropertyChanged(nameof(Views)); }
        }

        /// <summary>
        /// These overrides only record the call and never call the base, so Lifecycle lists the
        /// calls in the order they arrived, for example pause, resume, release.
        /// </summary>
        public override void Pause() => Lifecycle.Add("pause");

        public override void Release() => Lifecycle.Add("release");

        public override void Resume() => Lifecycle.Add("resume");
    }

    /// <summary>
    /// A page that records its hooks and lifecycle in Log, with the behaviours given to it.
    /// </summary>
    class TestPage : StingrayPage
    {
        /// <summary>
        /// Behaviours are kept here until the base page calls OnCreateBehaviour; the constructor
        /// does not add them.
        /// </summary>
        private readonly IBehaviour[] pageBehaviours;

        public TestPage(ViewModel model, params IBehaviour[] behaviours)
        {
            ViewModel = model;
            pageBehaviours = behaviours;
        }

        public List<string> Log { get; } = new List<string>();

        /// <summary>
        /// Each lifecycle override logs before calling the base, so its entry comes ahead of
        /// anything the base call leads to.
        /// </summary>
        public override void Destroy()
        {
            Log.Add("destroy");
            base.Destroy();
        }

        public override void Pause()
        {
            Log.Add("pause");
            base.Pause();
        }

        public override void Resume()
        {
            Log.Add("resume");
            base.Resume();
        }

        /// <summary>
        /// The hooks only log, so the bind, behaviours, view and setup entries show which hooks the
        /// base page ran, and in what order, without building real views.
        /// </summary>
        protected override void DoBinding(Binding bindingView) => Log.Add("bind");

        protected override void OnCreateBehaviour()
        {
            Log.Add("behaviours");
            // Behaviours are added in the order they were passed to the constructor.
            foreach (IBehaviour behaviour in pageBehaviours) AddBehaviour(behaviour);
        }

        protected override void OnCreateView() => Log.Add("view");

        protected override void SetupView() => Log.Add("setup");
    }

    class TestList : IStingrayList
    {
        /// <summary>
        /// Every list passed to UpdateData is kept in order, so a test can count the pushes and
        /// compare the latest one.
        /// </summary>
        public List<IReadOnlyStingrayList<ICellModel>> Updates { get; } = new List<IReadOnlyStingrayList<ICellModel>>();

        public bool Enabled { get; set; }

        public Visibility VisibilityState { get; set; }

        public void Dispose()
        {
        }

        public void UpdateData(IReadOnlyStingrayList<ICellModel> value) => Updates.Add(value);
    }

    class TestPagerHeader : IPagerHeaderView
    {
        public event EventHandler<PageChangedEventArgs> PageChanged;

        public bool AnimatePageIndicator { get; set; }

        public int CurrentPage { get; set; }

        public IMultiplePageable Data { get; private set; }

        public void Dispose()
        {
        }

        public void Scrolled(double scrollRatio)
        {
        }

        public void SetData(IMultiplePageable pageable) => Data = pageable;

        /// <summary>
        /// Raises PageChanged with the given page as a user swipe would, and does nothing if no
        /// handler is attached. CurrentPage is left unchanged.
        /// </summary>
        public void Swipe(int page) => PageChanged?.Invoke(this, new PageChangedEventArgs { Page = page });
    }

    class TestSelectorView : IStingrayViewSelector
    {
        public IStingrayAsyncImageView BackgroundImage { get; set; }

        public IStingrayButton ExpandButton { get; set; }

        public IStingrayText Title { get; set; }

        public string Text { get; private set; }

        public Action Click { get; private set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only the title and the click action are kept; the image URI, cache and model id are
        /// ignored. A test can invoke Click to act as a tap.
        /// </summary>
        public void SetData(string title, Uri imageUri, MeldaVex.API.Cache.ICyrodorCache cache, Action onClickAction, string modelId)
        {
            Text = title;
            Click = onClickAction;
        }
    }
}
