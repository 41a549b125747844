/*
 * Tests ObjectFactory. A registered factory method wins for its type, and an unregistered concrete
 * type is constructed even when its constructor is internal. CreateAbstract throws
 * InvalidOperationException, naming the type, for an interface with nothing registered. The timer
 * test checks the default ITimer: a one-shot timer fires once and reports not running inside its
 * handler, a repeating one keeps firing until Stop, and handlers run on a thread other than the
 * test's.
 */
using System;
using System.Threading;
using Stingray.Utils.API;
using Xunit;
using ITimer = Stingray.Utils.API.ITimer;

namespace Stingray.Utils.Tests
{
    public class ObjectFactoryTests
    {
        [Fact]
        public void CreateGivesTheRegisteredProductElseANewInstance()
        {
            ObjectFactory.AddItem<Cache>(() => new PlatformCache());
            Assert.IsType<PlatformCache>(ObjectFactory.Create<Cache>());

            // Unregistered: constructed, also through an internal constructor.
            Assert.IsType<PageModel>(ObjectFactory.Create(typeof(PageModel)));

            // An interface cannot be constructed, so an unregistered one throws, and the message
            // carries its full type name.
            var error = Assert.Throws<InvalidOperationException>(() => ObjectFactory.CreateAbstract<IUnregistered>());
            Assert.Contains(typeof(IUnregistered).FullName, error.Message);
        }

        [Fact]
        public void DefaultTimerFiresOnceOrRepeatedlyOnItsOwnThread()
        {
            ITimer timer = ObjectFactory.CreateAbstract<ITimer>();
            timer.Interval = TimeSpan.FromMilliseconds(10);
            int ticks = 0;
            // Starts as true, so the assertion below passes only if the handler actually ran and
            // stored IsRunning.
            bool runningInHandler = true;
            int handlerThread = 0;
            timer.Elapsed += (sender, args) =>
            {
                runningInHandler = timer.IsRunning();
                handlerThread = Thread.CurrentThread.ManagedThreadId;
                Interlocked.Increment(ref ticks);
            };

            timer.Start(false);
            // SpinUntil returns false after two seconds. Volatile.Read makes the increment done on
            // the timer's thread visible here.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref ticks) == 1, 2000));
            // A one-shot timer, started with false, is already stopped while its handler runs.
            Assert.False(runningInHandler);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, handlerThread);

            timer.Start(true);
            // Start(true) repeats, so ticks must reach at least 3, two more than the one-shot run
            // left, and the timer stays running until Stop.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref ticks) >= 3, 2000));
            Assert.True(timer.IsRunning());
            timer.Stop();
            Assert.False(timer.IsRunning());
        }

        public class Cache
        {
        }

        public class PlatformCache : Cache
        {
        }

        public interface IUnregistered
        {
        }

        public class PageModel
        {
            internal PageModel()
            {
            }
        }
    }
}
