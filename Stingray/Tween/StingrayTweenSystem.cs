using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cyrodor.Threading.Core;

namespace TweenEngine
{
    /// <summary>
    /// The one tween system of the application: while any tween runs, it moves them all on by the
    /// real time elapsed about every 16 ms on the UI queue, and drops those finished or killed.
    /// </summary>
    public class StingrayTweenSystem : IStingrayTweenSystem
    {
        private const int FRAME_DELAY_MS = 16;

        private static readonly object instanceLock = new object();
        private static StingrayTweenSystem instance;

        private readonly List<Tween> tweens = new List<Tween>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Action tickAction;
        private long lastTickMs;
        private bool isTicking;

        public IUIThreadQueue UIThreadQueue { get; set; }

        private StingrayTweenSystem()
        {
            tickAction = Tick;
        }

        public static StingrayTweenSystem GetTweenSystemInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new StingrayTweenSystem();
                }

                return instance;
            }
        }

        public void AddTween(Tween tween)
        {
            lock (tweens)
            {
                tweens.Add(tween);

                // Frames are scheduled only while tweens run; the first tween added starts them.
                if (isTicking)
                {
                    return;
                }

                isTicking = true;
                lastTickMs = clock.ElapsedMilliseconds;
            }

            UIThreadQueue.PostDelayed(tickAction, FRAME_DELAY_MS);
        }

        public void RegisterAccessor(Type type, TweenAccessor accessor)
        {
            Tween.RegisterAccessor(type, accessor);
        }

        private void Tick()
        {
            var nowMs = clock.ElapsedMilliseconds;
            var deltaSeconds = (nowMs - lastTickMs) / 1000f;
            lastTickMs = nowMs;

            List<Tween> running;
            lock (tweens)
            {
                running = new List<Tween>(tweens);
            }

            // Updated outside the lock: a completion callback may add the next tween.
            foreach (var tween in running)
            {
                tween.Update(deltaSeconds);
            }

            lock (tweens)
            {
                tweens.RemoveAll(tween => tween.IsFinished());

                if (tweens.Count == 0)
                {
                    isTicking = false;
                    return;
                }
            }

            UIThreadQueue.PostDelayed(tickAction, FRAME_DELAY_MS);
        }
    }
}
