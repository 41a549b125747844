using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Cyrodor.Threading.Android.API;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Xunit;

// The library keeps its services in process-wide locators, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyrodor.UI.Android.Tests
{
    /// <summary>
    /// The app's part the library expects: a resumed activity on the platform's main looper, its
    /// view container in the frame service, and the UI and worker queues.
    /// </summary>
    internal static class Host
    {
        static Host()
        {
            // The main looper must not touch Host while its type initializer runs, so the views
            // are made into locals there.
            // Each run starts from an empty data folder beside the test assembly.
            var data = Path.Combine(AppContext.BaseDirectory, "android-data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            Context.DataDirectory = data;
            FragmentActivity activity = null;
            FrameLayout container = null;
            Looper.RunOnMainAndWait(() =>
            {
                activity = new FragmentActivity();
                activity.PerformCreate(null);
                activity.PerformResume();
                container = new FrameLayout(activity);
                activity.Window.DecorView.AddView(container, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            });
            Activity = activity;
            Container = container;
            new ActivityService { Activity = activity }.AddToServiceLocator();
            new FrameService { ViewContainer = container, MainView = container }.AddToServiceLocator();
            Threads = new StingrayThreads { Ui = new UIThreadQueue(), Worker = new WorkerThreadQueue() };
        }

        public static FragmentActivity Activity { get; private set; }
        public static FrameLayout Container { get; private set; }
        public static IThreads Threads { get; }

        public static void OnMain(Action action) => Looper.RunOnMainAndWait(action);

        public static T OnMain<T>(Func<T> function)
        {
            var result = default(T);
            Looper.RunOnMainAndWait(() => result = function());
            return result;
        }

        /// <summary>
        /// Polls the condition on the main looper until it holds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!OnMain(condition))
            {
                if (clock.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("Condition not met in " + timeoutMs + " ms");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The view reached from the given one by the child indices of the path.
        /// </summary>
        public static View Child(View view, params int[] path)
        {
            foreach (var index in path)
                view = ((ViewGroup)view).GetChildAt(index);
            return view;
        }

        /// <summary>
        /// Lets the main looper run what is due, the layout pass included.
        /// </summary>
        public static void Settle() => Assert.True(Looper.WaitForMainIdle(2000));
    }

    /// <summary>
    /// A page whose views and behaviour come from whoever makes it.
    /// </summary>
    internal class TestPage : StingrayPage
    {
        public Action<TestPage> CreateView { get; set; }

        public Func<TestPage, IBehaviour> CreateBehaviour { get; set; }

        public ViewGroup Root => (ViewGroup)NativeObject;

        protected override void OnCreateView() => CreateView?.Invoke(this);

        protected override void OnCreateBehaviour()
        {
            if (CreateBehaviour != null)
                AddBehaviour(CreateBehaviour(this));
        }
    }

    /// <summary>
    /// A view model for each kind of page the tests show; every property reports its changes.
    /// </summary>
    internal class TestModel : ViewModel, IMultipleSelectable, ILoadable, IListable<ICellModel>
    {
        private IReadOnlyStingrayList<ISelectable> views;
        private LoadingStatus status;
        private IReadOnlyStingrayList<ICellModel> itemList;

        public TestModel() => Threads = Host.Threads;

        public string EmptyListItemText => "";

        public IReadOnlyStingrayList<ISelectable> Views
        {
            get => views;
            set => Set(ref views, value, nameof(Views));
        }

        public LoadingStatus Status
        {
            get => status;
            set => Set(ref status, value, nameof(Status));
        }

        public IReadOnlyStingrayList<ICellModel> ItemList
        {
            get => itemList;
            set => Set(ref itemList, value, nameof(ItemList));
        }

        private void Set<T>(ref T field, T value, string name)
        {
            field = value;
            NotifyPropertyChanged(name);
        }
    }
}
