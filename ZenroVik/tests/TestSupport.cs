using System;
using System.IO;
using System.Threading;
using Stingray.Utils.API;
using Xunit;
using ITimer = Stingray.Utils.API.ITimer;

// The tests register their clock and timer in the program's one ObjectFactory, so they run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenroVik.Tests
{
    /// <summary>
    /// A device clock that moves only when the test moves it.
    /// </summary>
    internal sealed class ManualClock : ISystemTimeProvider
    {
        private DateTime now = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Local);

        public void Advance(TimeSpan time)
        {
            now += time;
        }

        public DateTime Now()
        {
            return now;
        }

        public DateTime UtcNow()
        {
            return now.ToUniversalTime();
        }
    }

    /// <summary>
    /// A one-shot timer that elapses when the test fires it.
    /// </summary>
    internal sealed class ManualTimer : ITimer
    {
        private bool running;

        public event EventHandler Elapsed;

        public TimeSpan Interval { get; set; }

        public void Fire()
        {
            Assert.True(running, "The timer was not started.");
            running = false;
            Elapsed(this, EventArgs.Empty);
        }

        public bool IsRunning()
        {
            return running;
        }

        public void Start(bool repeat)
        {
            running = true;
        }

        public void Stop()
        {
            running = false;
        }
    }

    internal static class Settle
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>
        /// The value of a promise that must be fulfilled.
        /// </summary>
        public static T Value<T, E>(Promise<T, E> promise)
        {
            bool fulfilled = Wait(promise, out T value, out E error);
            Assert.True(fulfilled, "The promise failed with " + error);
            return value;
        }

        /// <summary>
        /// The error of a promise that must fail.
        /// </summary>
        public static E Error<T, E>(Promise<T, E> promise)
        {
            bool fulfilled = Wait(promise, out T value, out E error);
            Assert.False(fulfilled, "The promise was fulfilled.");
            return error;
        }

        public static void Until(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out.");
                Thread.Sleep(10);
            }
        }

        private static bool Wait<T, E>(Promise<T, E> promise, out T value, out E error)
        {
            var done = new ManualResetEventSlim();
            bool fulfilled = false;
            T result = default(T);
            E failure = default(E);
            promise.OnThen += v => { result = v; fulfilled = true; done.Set(); };
            promise.OnOtherwise += e => { failure = e; done.Set(); };
            Assert.True(done.Wait(Timeout), "The promise never settled.");
            value = result;
            error = failure;
            return fulfilled;
        }
    }

    /// <summary>
    /// The songs server stand-in started in this process on 127.0.0.1, serving a catalogue the
    /// test writes.
    /// </summary>
    internal sealed class SongsService : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "zenrovik-songs-" + Guid.NewGuid().ToString("N"));
        private readonly SongsServer.Server server;

        public SongsService(string catalogueXml)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "catalogue.xml"), catalogueXml);
            server = SongsServer.Program.Start("http://127.0.0.1:0", Path.Combine(directory, "catalogue.xml"));
        }

        /// <summary>
        /// The app's kind of base URL: the server with a path before /bundle/.
        /// </summary>
        public string BaseUrl
        {
            get { return server.Url + "/donke-web"; }
        }

        public SongsServer.Server Server
        {
            get { return server; }
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(directory, true);
        }
    }
}
