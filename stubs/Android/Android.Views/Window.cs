// Stand-in for the Android platform (not Mono.Android): windows with their layout pass, the tree observer, the display and window manager.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        StateHidden = 2,
        AdjustResize = 16
    }

    /// <summary>
    /// A screen-sized window (of an activity or a dialog). Its layout pass runs on the main
    /// looper after a RequestLayout: measure and layout of the whole tree, then the global layout
    /// listeners. Showing lists the windows on screen, topmost last.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        private static readonly List<Window> showing = new List<Window>();

        private readonly Func<MotionEvent, bool> dispatchTouch;
        private readonly Func<KeyEvent, bool> dispatchKey;
        private readonly Handler handler = new Handler(Looper.MainLooper);
        private bool traversalScheduled;

        internal Window(Context context, Func<MotionEvent, bool> dispatchTouch, Func<KeyEvent, bool> dispatchKey)
        {
            this.dispatchTouch = dispatchTouch;
            this.dispatchKey = dispatchKey;
            DecorView = new FrameLayout(context);
            DecorView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            DecorView.DispatchAttachedToWindow(this);
            ScheduleTraversal();
        }

        /// <summary>
        /// The windows on screen, bottom first (stand-in only: what the host prints and taps).
        /// </summary>
        public static IReadOnlyList<Window> Showing
        {
            get
            {
                lock (showing)
                {
                    return showing.ToArray();
                }
            }
        }

        public FrameLayout DecorView { get; }

        internal ViewTreeObserver Observer { get; } = new ViewTreeObserver();

        /// <summary>
        /// Delivers a touch (in screen pixels) to the window's activity or dialog.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            return dispatchTouch(e);
        }

        /// <summary>
        /// Delivers a key to the window's activity or dialog (the Back key's up presses Back).
        /// </summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            return dispatchKey(e);
        }

        internal void Show()
        {
            lock (showing)
            {
                showing.Remove(this);
                showing.Add(this);
            }
        }

        internal void Hide()
        {
            lock (showing)
            {
                showing.Remove(this);
            }
        }

        internal void ScheduleTraversal()
        {
            lock (handler)
            {
                if (traversalScheduled)
                    return;
                traversalScheduled = true;
            }
            handler.Post(PerformTraversal);
        }

        private void PerformTraversal()
        {
            lock (handler)
            {
                traversalScheduled = false;
            }
            var metrics = DecorView.Resources.DisplayMetrics;
            DecorView.Measure(View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly),
                View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.Exactly));
            DecorView.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            Observer.DispatchOnGlobalLayout();
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l)
        {
            globalLayoutListeners.Add(l);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l)
        {
            globalLayoutListeners.Remove(l);
        }

        internal void Merge(ViewTreeObserver observer)
        {
            globalLayoutListeners.AddRange(observer.globalLayoutListeners);
            observer.globalLayoutListeners.Clear();
        }

        internal void DispatchOnGlobalLayout()
        {
            foreach (var listener in globalLayoutListeners.ToArray())
                listener.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public static readonly WindowManagerImpl Instance = new WindowManagerImpl();

        public Display DefaultDisplay { get; } = new Display();
    }

    public sealed class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetSize(Point outSize)
        {
            var metrics = Content.Res.Resources.System.DisplayMetrics;
            outSize.X = metrics.WidthPixels;
            outSize.Y = metrics.HeightPixels;
        }
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613
    }

    /// <summary>
    /// Gravity arithmetic shared by the layouts.
    /// </summary>
    internal static class Gravity
    {
        public static int Horizontal(GravityFlags gravity, int start, int end, int size, int marginStart, int marginEnd)
        {
            switch ((int)gravity & 7)
            {
                case 1:
                    return start + (end - start - size) / 2 + marginStart - marginEnd;
                case 5:
                    return end - size - marginEnd;
                default:
                    return start + marginStart;
            }
        }

        /// <summary>
        /// The vertical bits (centre 16, bottom 80) are the horizontal ones (1, 5) shifted by 4.
        /// </summary>
        public static int Vertical(GravityFlags gravity, int start, int end, int size, int marginStart, int marginEnd)
        {
            return Horizontal((GravityFlags)((int)gravity >> 4), start, end, size, marginStart, marginEnd);
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
