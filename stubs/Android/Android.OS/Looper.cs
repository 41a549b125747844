// Stand-in for the Android platform (not Mono.Android): loopers, handlers and handler threads that really run posted and delayed actions.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public static class SystemClock
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Milliseconds since the stand-in started; the clock of every looper, animator and player.
        /// </summary>
        public static long UptimeMillis()
        {
            return clock.ElapsedMilliseconds;
        }
    }

    /// <summary>
    /// A message loop on one thread. The main looper runs on its own background thread named
    /// "main", started on first use, so any thread can post to it and wait.
    /// </summary>
    public sealed class Looper
    {
        private sealed class Message
        {
            public long When;
            public Handler Handler;
            public object Token;
            public Action Action;
        }

        private static readonly object mainLock = new object();
        private static Looper mainLooper;

        [ThreadStatic]
        private static Looper current;

        private readonly object gate = new object();
        private readonly List<Message> queue = new List<Message>();
        private bool running;
        private bool quitting;

        internal Thread Thread { get; private set; }

        internal Animation.AnimationHandler Animations { get; set; }

        private Looper()
        {
        }

        public static Looper MainLooper
        {
            get
            {
                lock (mainLock)
                {
                    if (mainLooper == null)
                    {
                        var ready = new ManualResetEventSlim();
                        var thread = new Thread(() =>
                        {
                            Prepare();
                            mainLooper = current;
                            ready.Set();
                            current.Loop();
                        });
                        thread.Name = "main";
                        thread.IsBackground = true;
                        thread.Start();
                        ready.Wait();
                    }
                    return mainLooper;
                }
            }
        }

        public static Looper MyLooper()
        {
            return current;
        }

        /// <summary>
        /// Runs the action on the main looper and waits for it; inline when already there. An
        /// exception thrown by the action is rethrown to the caller.
        /// </summary>
        public static void RunOnMainAndWait(Action action)
        {
            var main = MainLooper;
            if (current == main)
            {
                action();
                return;
            }

            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                main.Enqueue(null, null, () =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, 0);
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// Waits until the main looper has no message due and runs none (delayed messages still
        /// to come do not count). False when the timeout passes first.
        /// </summary>
        public static bool WaitForMainIdle(int timeoutMillis)
        {
            var main = MainLooper;
            var deadline = SystemClock.UptimeMillis() + timeoutMillis;
            lock (main.gate)
            {
                while (true)
                {
                    var now = SystemClock.UptimeMillis();
                    if (!main.running && (main.queue.Count == 0 || main.queue[0].When > now))
                        return true;
                    if (now >= deadline)
                        return false;
                    Monitor.Wait(main.gate, (int)Math.Min(deadline - now, 50));
                }
            }
        }

        internal static void Prepare()
        {
            if (current != null)
                throw new InvalidOperationException("Only one Looper may be created per thread");
            current = new Looper { Thread = Thread.CurrentThread };
        }

        internal void Loop()
        {
            while (true)
            {
                Message message;
                lock (gate)
                {
                    running = false;
                    Monitor.PulseAll(gate);
                    while (true)
                    {
                        if (quitting)
                            return;
                        var now = SystemClock.UptimeMillis();
                        if (queue.Count > 0 && queue[0].When <= now)
                        {
                            message = queue[0];
                            queue.RemoveAt(0);
                            running = true;
                            break;
                        }
                        if (queue.Count > 0)
                            Monitor.Wait(gate, (int)Math.Min(queue[0].When - now, int.MaxValue));
                        else
                            Monitor.Wait(gate);
                    }
                }

                try
                {
                    message.Action();
                }
                catch (Exception ex)
                {
                    Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: " + Thread.Name + Environment.NewLine + ex);
                }
            }
        }

        internal void Quit()
        {
            lock (gate)
            {
                quitting = true;
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }

        internal bool Enqueue(Handler handler, object token, Action action, long delayMillis)
        {
            lock (gate)
            {
                if (quitting)
                    return false;
                var message = new Message
                {
                    When = SystemClock.UptimeMillis() + Math.Max(0, delayMillis),
                    Handler = handler,
                    Token = token,
                    Action = action
                };
                var index = queue.FindIndex(m => m.When > message.When);
                queue.Insert(index < 0 ? queue.Count : index, message);
                Monitor.PulseAll(gate);
                return true;
            }
        }

        internal void Remove(Handler handler, object token)
        {
            lock (gate)
            {
                queue.RemoveAll(m => m.Handler == handler && Equals(m.Token, token));
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            return looper.Enqueue(this, action, action, 0);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            return looper.Enqueue(this, action, action, delayMillis);
        }

        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis)
        {
            return looper.Enqueue(this, r, r.Run, delayMillis);
        }

        /// <summary>
        /// Removes every pending post of this delegate (or an equal one) made through this handler.
        /// </summary>
        public void RemoveCallbacks(Action action)
        {
            looper.Remove(this, action);
        }

        public void RemoveCallbacks(Java.Lang.IRunnable r)
        {
            looper.Remove(this, r);
        }
    }

    /// <summary>
    /// A thread with its own looper: Start runs Run on a new thread, and Run prepares the looper
    /// and loops until Quit.
    /// </summary>
    public class HandlerThread : Java.Lang.Object
    {
        private readonly string name;
        private readonly ManualResetEventSlim looperReady = new ManualResetEventSlim();
        private Looper looper;

        public HandlerThread(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Blocks until the thread has prepared its looper.
        /// </summary>
        public Looper Looper
        {
            get
            {
                looperReady.Wait();
                return looper;
            }
        }

        public void Start()
        {
            var thread = new Thread(Run) { Name = name, IsBackground = true };
            thread.Start();
        }

        public virtual void Run()
        {
            Looper.Prepare();
            looper = Looper.MyLooper();
            looperReady.Set();
            looper.Loop();
        }

        public bool Quit()
        {
            if (!looperReady.IsSet)
                return false;
            looper.Quit();
            return true;
        }
    }
}
