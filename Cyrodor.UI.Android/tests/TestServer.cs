/*
 * A loopback HTTP server for tests that serves byte bodies registered per path and counts how
 * often each path was requested. The constructor picks a free port, starts the listener and
 * launches the Serve loop in the background, so Uri can be used at once. Set and Hits run on the
 * test thread while Serve runs on a pool thread, so both dictionaries are only touched under the
 * lock on bodies. Dispose closes the listener, which makes the pending GetContextAsync throw and
 * ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Graphics;

namespace Cyrodor.UI.Android.Tests
{
    /// <summary>
    /// Serves the bodies set for its paths on 127.0.0.1 (404 for any other path) and counts the
    /// requests of each path.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, byte[]> bodies = new Dictionary<string, byte[]>();
        /// <summary>
        /// Guarded by the lock on bodies, not a lock of its own.
        /// </summary>
        private readonly Dictionary<string, int> hits = new Dictionary<string, int>();
        private readonly string prefix;

        public TestServer()
        {
            // Binding port 0 makes the OS choose a free loopback port. The probe is stopped right
            // after so the HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Not awaited: the loop runs until Dispose, and the constructor returns with the
            // listener already accepting.
            Task.Run(Serve);
        }

        /// <summary>
        /// A PNG image of the given size, as the platform's BitmapFactory reads it.
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            var stream = new MemoryStream();
            Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, stream);
            return stream.ToArray();
        }

        public Uri Uri(string path) => new Uri(prefix + path);

        public void Set(string path, byte[] body)
        {
            lock (bodies)
                bodies[path] = body;
        }

        public int Hits(string path)
        {
            // Requests for a path never seen report 0 rather than throwing.
            lock (bodies)
                return hits.TryGetValue(path, out var count) ? count : 0;
        }

        public void Dispose() => listener.Close();

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // Closing the listener in Dispose makes the wait fail, and this return is how
                    // the loop stops.
                    return;
                }
                var path = context.Request.Url.AbsolutePath.TrimStart('/');
                byte[] body;
                lock (bodies)
                {
                    // Hits takes the same lock again, which a Monitor lock allows on the thread
                    // that already holds it.
                    hits[path] = Hits(path) + 1;
                    bodies.TryGetValue(path, out body);
                }
                // An unknown path, or one set with a null body, gets 404 and an empty response.
                context.Response.StatusCode = body != null ? 200 : 404;
                if (body != null)
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
