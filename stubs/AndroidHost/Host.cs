// Stand-in for the Android system (not Android): starts the app found beside this program and
// drives it as the system would, with touches, the Back key and going to the background, all on
// the main looper. Program reads these commands on standard input; a test can call them in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    /// <summary>
    /// One app per process: Start creates its [Application] class and its launcher activity, then
    /// each call acts on it and returns once the main looper has handled what it caused.
    /// </summary>
    public sealed class Host
    {
        private const int IdleTimeoutMillis = 2000;

        private Assembly appAssembly;

        public Application Application { get; private set; }

        public Activity Activity { get; private set; }

        /// <summary>
        /// Sets the data folder (null keeps $ANDROID_DATA_DIR or ./android-data), creates the
        /// application and calls OnCreate, then creates the launcher activity and runs OnCreate,
        /// OnStart and OnResume, each on the main looper.
        /// </summary>
        public void Start(string dataDirectory)
        {
            if (dataDirectory != null)
            {
                Context.DataDirectory = Path.GetFullPath(dataDirectory);
            }

            appAssembly = FindAppAssembly();
            var applicationType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            Looper.RunOnMainAndWait(() =>
            {
                Application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
            });
            Looper.RunOnMainAndWait(() =>
            {
                Activity = (Activity)Activator.CreateInstance(activityType);
                Activity.PerformCreate(null);
                Activity.PerformStart();
                Activity.PerformResume();
                Android.Util.Log.Info("ActivityManager", "Displayed " + activityType.FullName + " (uptime " + SystemClock.UptimeMillis() + " ms)");
            });
            WaitForIdle();
        }

        /// <summary>
        /// A touch down and up at the centre of the first visible view with this id (a field of
        /// the app's Resource.Id, else of the framework's Android.Resource.Id, such as button2),
        /// in the topmost window that has one.
        /// </summary>
        public void Tap(string idName)
        {
            var field = appAssembly.GetType(appAssembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName + "+Id")?.GetField(idName)
                ?? typeof(Android.Resource.Id).GetField(char.ToUpperInvariant(idName[0]) + idName.Substring(1));
            if (field == null)
            {
                throw new ArgumentException("No id named " + idName + " in Resource.Id");
            }
            var id = (int)field.GetValue(null);

            Window window = null;
            float x = 0, y = 0;
            Looper.RunOnMainAndWait(() =>
            {
                foreach (var candidate in Windows().Reverse())
                {
                    var view = FindVisible(candidate.DecorView, id);
                    if (view != null)
                    {
                        var position = ScreenPosition(view);
                        window = candidate;
                        x = position.X + view.Width / 2f;
                        y = position.Y + view.Height / 2f;
                        return;
                    }
                }
            });
            if (window == null)
            {
                throw new ArgumentException("No visible view with id " + idName);
            }

            Touch(window, x, y, x, y, 0);
        }

        /// <summary>
        /// A touch down and up at a point of the screen, in pixels, on the topmost window.
        /// </summary>
        public void TapAt(float x, float y)
        {
            Window window = null;
            Looper.RunOnMainAndWait(() => window = Windows().Last());
            Touch(window, x, y, x, y, 0);
        }

        /// <summary>
        /// A touch down at one point of the screen, moved along the line to the other over the
        /// milliseconds and up there, on the topmost window.
        /// </summary>
        public void Swipe(float x1, float y1, float x2, float y2, int milliseconds)
        {
            Window window = null;
            Looper.RunOnMainAndWait(() => window = Windows().Last());
            Touch(window, x1, y1, x2, y2, milliseconds);
        }

        /// <summary>
        /// A down, a move every 20 ms of the duration along the line and an up at its end, each
        /// stamped with its time from the down, so a gesture detector sees the speed.
        /// </summary>
        private void Touch(Window window, float x, float y, float toX, float toY, int milliseconds)
        {
            var downTime = SystemClock.UptimeMillis();
            Looper.RunOnMainAndWait(() => window.DispatchTouchEvent(MotionEvent.Obtain(downTime, downTime, MotionEventActions.Down, x, y, 0)));
            for (var time = 20; time < milliseconds; time += 20)
            {
                System.Threading.Thread.Sleep(20);
                var move = MotionEvent.Obtain(downTime, downTime + time, MotionEventActions.Move, x + (toX - x) * time / milliseconds, y + (toY - y) * time / milliseconds, 0);
                Looper.RunOnMainAndWait(() => window.DispatchTouchEvent(move));
            }
            Looper.RunOnMainAndWait(() => window.DispatchTouchEvent(MotionEvent.Obtain(downTime, downTime + milliseconds, MotionEventActions.Up, toX, toY, 0)));
            WaitForIdle();
        }

        /// <summary>
        /// The Back key, pressed and released on the topmost window: a dialog shown over the
        /// activity, else the activity's, or the activity itself while it is not shown.
        /// </summary>
        public void Back()
        {
            Looper.RunOnMainAndWait(() =>
            {
                var window = Windows().LastOrDefault();
                if (window != null)
                {
                    window.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
                    window.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
                }
                else
                {
                    Activity.OnBackPressed();
                }
            });
            WaitForIdle();
        }

        /// <summary>
        /// The user leaves the app: the activity is paused and stopped.
        /// </summary>
        public void Background()
        {
            Looper.RunOnMainAndWait(() => Activity.PerformStop());
            WaitForIdle();
        }

        /// <summary>
        /// The user comes back: the activity is restarted, started and resumed.
        /// </summary>
        public void Foreground()
        {
            Looper.RunOnMainAndWait(() => Activity.PerformResume());
            WaitForIdle();
        }

        public void Wait(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
            WaitForIdle();
        }

        /// <summary>
        /// The uptime, then the visible view tree of each window on screen, bottom window first:
        /// one line per view, indented by depth, with its type, #id name, "text", image=drawable
        /// name, progress=value/max of a progress or seek bar, desc=content description, alpha
        /// and scale when not 1, its position and size on the screen, and its scroll when not 0.
        /// </summary>
        public string Screen()
        {
            var text = new StringBuilder();
            Looper.RunOnMainAndWait(() =>
            {
                text.AppendLine("Screen (uptime " + SystemClock.UptimeMillis() + " ms)");
                var windows = Windows();
                if (windows.Count == 0)
                {
                    text.AppendLine("(the app is in the background)");
                }
                foreach (var window in windows)
                {
                    text.AppendLine(window == Activity.Window ? "Window (activity)" : "Window");
                    Describe(window.DecorView, 1, text);
                }
            });
            return text.ToString();
        }

        /// <summary>
        /// The assembly beside this program that holds the app's Resource class
        /// ([assembly: ResourceDesigner(..., IsApplication = true)]).
        /// </summary>
        private static Assembly FindAppAssembly()
        {
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.Load(AssemblyName.GetAssemblyName(path));
                }
                catch (Exception)
                {
                    continue;
                }
                if (assembly.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true)
                {
                    return assembly;
                }
            }
            throw new InvalidOperationException("No app assembly (with [assembly: ResourceDesigner(..., IsApplication = true)]) in " + AppContext.BaseDirectory);
        }

        /// <summary>
        /// The app's windows on screen, bottom first: none while the activity is not shown, else
        /// the activity's window under the dialogs shown over it.
        /// </summary>
        private IList<Window> Windows()
        {
            var showing = Window.Showing;
            if (!showing.Contains(Activity.Window))
            {
                return new Window[0];
            }
            return new[] { Activity.Window }.Concat(showing.Where(window => window != Activity.Window)).ToList();
        }

        private static void WaitForIdle()
        {
            Looper.WaitForMainIdle(IdleTimeoutMillis);
        }

        private static bool IsShown(View view)
        {
            return view.Visibility == ViewStates.Visible;
        }

        /// <summary>
        /// The first view with the id, in tree order, whose branch is visible.
        /// </summary>
        private static View FindVisible(View view, int id)
        {
            if (!IsShown(view))
            {
                return null;
            }
            if (view.Id == id)
            {
                return view;
            }
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    var found = FindVisible(group.GetChildAt(i), id);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The top-left corner of the view on the screen: its position in each parent (layout
        /// position plus translation) less the parent's scroll.
        /// </summary>
        private static (float X, float Y) ScreenPosition(View view)
        {
            float x = view.GetX(), y = view.GetY();
            for (var parent = view.Parent as View; parent != null; parent = parent.Parent as View)
            {
                x += parent.GetX() - parent.ScrollX;
                y += parent.GetY() - parent.ScrollY;
            }
            return (x, y);
        }

        private static void Describe(View view, int depth, StringBuilder text)
        {
            if (!IsShown(view))
            {
                return;
            }

            var line = new StringBuilder(new string(' ', depth * 2)).Append(view.GetType().Name);
            var idName = IdName(view);
            if (idName != null)
            {
                line.Append(" #").Append(idName);
            }
            if (view is TextView textView && !string.IsNullOrEmpty(textView.Text))
            {
                line.Append(" \"").Append(textView.Text).Append('"');
            }
            if (view is ImageView imageView && imageView.Drawable != null)
            {
                line.Append(" image=").Append(imageView.Drawable.SourceName);
            }
            if (view is ProgressBar progressBar)
            {
                line.Append(" progress=").Append(progressBar.Progress).Append('/').Append(progressBar.Max);
            }
            if (!string.IsNullOrEmpty(view.ContentDescription))
            {
                line.Append(" desc=\"").Append(view.ContentDescription).Append('"');
            }
            if (view.Alpha != 1f)
            {
                line.Append(" alpha=").Append(Number(view.Alpha));
            }
            if (view.ScaleX != 1f || view.ScaleY != 1f)
            {
                line.Append(" scale=").Append(Number(view.ScaleX)).Append(',').Append(Number(view.ScaleY));
            }
            var position = ScreenPosition(view);
            line.Append(" @").Append(Number(position.X)).Append(',').Append(Number(position.Y))
                .Append(' ').Append(view.Width).Append('x').Append(view.Height);
            if (view.ScrollX != 0 || view.ScrollY != 0)
            {
                line.Append(" scroll=").Append(view.ScrollX).Append(',').Append(view.ScrollY);
            }
            text.AppendLine(line.ToString());

            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    Describe(group.GetChildAt(i), depth + 1, text);
                }
            }
        }

        private static string IdName(View view)
        {
            if (view.Id == View.NoId || view.Id == 0)
            {
                return null;
            }
            try
            {
                return view.Resources.GetResourceEntryName(view.Id);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return null;
            }
        }

        private static string Number(float value)
        {
            return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
        }
    }
}
