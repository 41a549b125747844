// Stand-in for the Android platform (not Mono.Android): the application and activities, with the lifecycle calls the host makes.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }

        public SoftInput WindowSoftInputMode { get; set; }
    }

    /// <summary>
    /// The app; the last one constructed is Application.Context. The host calls OnCreate.
    /// </summary>
    public class Application : Context
    {
        private static Application current;

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            current = this;
        }

        /// <summary>
        /// The application context (a plain Application when the app has made none).
        /// </summary>
        public static Context Context
        {
            get { return current ?? new Application(IntPtr.Zero, JniHandleOwnership.DoNotTransfer); }
        }

        public override Context ApplicationContext
        {
            get { return this; }
        }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// An activity with a screen-sized window whose content frame (id Android.Resource.Id.Content)
    /// holds the content view. The host drives the lifecycle with the Perform* calls, on the
    /// main looper.
    /// </summary>
    public class Activity : Context
    {
        private enum State
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed
        }

        private State state;
        private LayoutInflater layoutInflater;

        public Activity()
        {
            Application = Application.Context as Application;
            Window = new Window(this, DispatchTouchEvent, DispatchKeyEvent);
            Window.DecorView.Id = Android.Resource.Id.Content;
        }

        public Application Application { get; set; }

        public Window Window { get; }

        public IWindowManager WindowManager
        {
            get { return WindowManagerImpl.Instance; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return layoutInflater ?? (layoutInflater = new LayoutInflater(this)); }
        }

        public ISharedPreferences GetPreferences(FileCreationMode mode)
        {
            return GetSharedPreferences(GetType().Name, mode);
        }

        public void SetContentView(int layoutResID)
        {
            Window.DecorView.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.DecorView, true);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Window.DecorView.FindViewById<T>(id);
        }

        /// <summary>
        /// A touch in screen pixels, handed to the content views.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            return Window.DecorView.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// The Back key's up calls OnBackPressed.
        /// </summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.KeyCode != Keycode.Back)
                return false;
            if (e.Action == KeyEventActions.Up)
                OnBackPressed();
            return true;
        }

        /// <summary>
        /// Pauses and stops the activity (on the main looper, after the current message).
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            new Handler(Looper.MainLooper).Post(PerformStop);
            return true;
        }

        public virtual void OnBackPressed()
        {
            new Handler(Looper.MainLooper).Post(PerformDestroy);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            if (state != State.Initialized)
                return;
            state = State.Created;
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Starts a created or stopped activity (OnRestart first when it was stopped).
        /// </summary>
        public void PerformStart()
        {
            if (state == State.Stopped)
                OnRestart();
            else if (state != State.Created)
                return;
            state = State.Started;
            OnStart();
        }

        /// <summary>
        /// Resumes the activity, starting it first if needed; its window is then on screen.
        /// </summary>
        public void PerformResume()
        {
            PerformStart();
            if (state != State.Started && state != State.Paused)
                return;
            state = State.Resumed;
            OnResume();
            Window.Show();
        }

        public void PerformPause()
        {
            if (state != State.Resumed)
                return;
            state = State.Paused;
            OnPause();
        }

        /// <summary>
        /// Stops the activity, pausing it first if needed; its window leaves the screen.
        /// </summary>
        public void PerformStop()
        {
            PerformPause();
            if (state != State.Paused && state != State.Started)
                return;
            state = State.Stopped;
            Window.Hide();
            OnStop();
        }

        public void PerformDestroy()
        {
            PerformStop();
            if (state == State.Destroyed)
                return;
            state = State.Destroyed;
            OnDestroy();
        }
    }
}
