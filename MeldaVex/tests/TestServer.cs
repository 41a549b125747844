using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MeldaVex.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: /echo answers the method, content type and
    /// body it got, /data/* answers its path, /slow waits until the server is disposed, and any
    /// other path is a 404. It counts the requests per path.
    /// </summary>
    sealed class TestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TaskCompletionSource<bool> release = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public TestServer()
        {
            Port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public ConcurrentDictionary<string, int> Hits { get; } = new ConcurrentDictionary<string, int>();

        public int Port { get; }

        public Uri Url(string path)
        {
            return new Uri("http://127.0.0.1:" + Port + path);
        }

        /// <summary>
        /// A port on which nothing listens.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            release.TrySetResult(true);
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Answer(context);
            }
        }

        private async Task Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Hits.AddOrUpdate(path, 1, (_, count) => count + 1);
            HttpListenerResponse response = context.Response;
            string body;

            if (path == "/echo")
            {
                string sent = new StreamReader(context.Request.InputStream).ReadToEnd();
                body = context.Request.HttpMethod + " " + context.Request.ContentType + " " + sent;
                response.AddHeader("X-Test", "echo");
            }
            else if (path.StartsWith("/data/"))
            {
                body = path.Substring("/data/".Length);
            }
            else if (path == "/slow")
            {
                // Waits without holding a pool thread, which the client's timeout needs.
                await release.Task;
                body = "late";
            }
            else
            {
                response.StatusCode = 404;
                body = "missing";
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client gave up, or the server is closing.
            }
        }
    }
}
