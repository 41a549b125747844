// Stand-in for the Android platform (not Mono.Android): touch and key events and the gesture detector.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    /// <summary>
    /// One pointer's event; X and Y are in the coordinates of the view it is given to.
    /// </summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private float x;
        private float y;

        private MotionEvent()
        {
        }

        public MotionEventActions Action { get; set; }

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
        }

        public static MotionEvent Obtain(MotionEvent other)
        {
            return new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y };
        }

        public float GetX()
        {
            return x;
        }

        public float GetY()
        {
            return y;
        }

        public void SetLocation(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "MotionEvent { action=" + Action + ", x=" + x + ", y=" + y + " }";
        }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Back = 4,
        Headsethook = 79,
        MediaPlayPause = 85,
        MediaStop = 86,
        MediaNext = 87,
        MediaPrevious = 88,
        MediaPlay = 126,
        MediaPause = 127
    }

    public class KeyEvent : Java.Lang.Object, IParcelable
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>
    /// Turns the events it is given into down, single tap up, scroll (past a 16 px slop) and fling
    /// (velocity over the last 100 ms, past 100 px/s) callbacks.
    /// </summary>
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// Fixed in pixels; Android scales its touch slop and minimum fling velocity by screen
        /// density.
        /// </summary>
        private const float TouchSlop = 16f;
        private const float MinimumFlingVelocity = 100f;

        private readonly IOnGestureListener listener;
        private readonly List<(long Time, float X, float Y)> samples = new List<(long, float, float)>();
        private MotionEvent down;
        private float lastX;
        private float lastY;
        private bool scrolling;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// OnShowPress and OnLongPress are never called here, where Android calls them after its
        /// press and long-press timeouts; a tap held for any length still ends in OnSingleTapUp.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            float x = e.GetX(), y = e.GetY();
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(e);
                    lastX = x;
                    lastY = y;
                    scrolling = false;
                    samples.Clear();
                    samples.Add((e.EventTime, x, y));
                    return listener.OnDown(e);

                case MotionEventActions.Move:
                    if (down == null)
                        return false;
                    samples.Add((e.EventTime, x, y));
                    if (!scrolling && Math.Abs(x - down.GetX()) <= TouchSlop && Math.Abs(y - down.GetY()) <= TouchSlop)
                        return false;
                    scrolling = true;
                    var handled = listener.OnScroll(down, e, lastX - x, lastY - y);
                    lastX = x;
                    lastY = y;
                    return handled;

                case MotionEventActions.Up:
                    if (down == null)
                        return false;
                    samples.Add((e.EventTime, x, y));
                    var first = samples.Find(s => e.EventTime - s.Time <= 100);
                    var start = down;
                    down = null;
                    if (!scrolling)
                        return listener.OnSingleTapUp(e);
                    // Velocity is the straight difference between the first sample of the last 100
                    // ms and the up event: samples every 50 ms moving 100 px each, up at 150 ms
                    // and 300 px, pick the sample at 50 ms and 100 px, giving 200 px / 0.1 s =
                    // 2000 px/s. Android instead fits a curve through recent samples with its
                    // velocity tracker.
                    var seconds = Math.Max(1, e.EventTime - first.Time) / 1000f;
                    float velocityX = (x - first.X) / seconds, velocityY = (y - first.Y) / seconds;
                    if (Math.Abs(velocityX) > MinimumFlingVelocity || Math.Abs(velocityY) > MinimumFlingVelocity)
                        return listener.OnFling(start, e, velocityX, velocityY);
                    return false;

                default:
                    down = null;
                    return false;
            }
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }
    }
}
