/*
 * Drives the request layer against two local servers: a SongsService built from the Nursery
 * catalogue, and PromoServer, an HttpListener on a free loopback port that answers the server-time
 * request and gives one fixed answer per promo code. The first test registers a ManualClock
 * through ObjectFactory before any request is made. It then checks that a bundle URI's expiration
 * follows the server time as moved by the device clock, and that its signature is an escaped
 * HMAC-SHA1 of the path and query. The other two tests check that refused or failed promo answers
 * reach the caller as ValidationError values and leave the unlock state and storage untouched.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Stingray.Utils.API;
using Xunit;
using ZenroVik.Network;
using ZenroVik.Network.Request;
using ZenroVik.Unlock;

namespace ZenroVik.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// The exact path and query a bundle URI carries before its expiration and signature. The
        /// first test rebuilds the signed text from it, so it has to match what RequestFactory
        /// produces for the kidsKaraoke sku.
        /// </summary>
        private const string BUNDLE_OPTIONS = "/bundle/get.bundle/kidsKaraoke?dataoptions=SONG_BG_16_10_JPG,SONG_ICON_PNG_771_483";

        [Fact]
        public void BundleUriIsSignedWithTheServerTimeKeptCurrentByTheDeviceClock()
        {
            var clock = new ManualClock();
            // The clock is registered before the service and factory exist, so the time the code
            // under test reads comes from it, and Advance can move that time without waiting.
            ObjectFactory.AddItem<ISystemTimeProvider>(() => clock);
            using (var service = new SongsService(Catalogues.Nursery))
            {
                var factory = new RequestFactory { BaseServerUrl = service.BaseUrl, Sku = "kidsKaraoke" };

                Uri first = Settle.Value(factory.MakeEncryptedBundleUri());
                long firstExpiration = Expiration(first);
                // The server time is asked once, then moves with the device clock. Until the answer's
                // request has ended, a caller still gets that answer's promise.
                clock.Advance(TimeSpan.FromMinutes(10));
                Uri second = first;
                // second is assigned inside the condition, so the loop keeps the URI whose
                // expiration finally differs; it starts as first only so the variable is set
                // before the loop runs.
                Settle.Until(() => Expiration(second = Settle.Value(factory.MakeEncryptedBundleUri())) != firstExpiration);

                long serverNow = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // The server gave its time when the first URI was made, so the difference here is
                // a little under 30 minutes. An expiration 1,800,000 ms past a reading taken 2,000
                // ms ago gives 1,798,000, inside the window from 1,740,000 to 1,800,000.
                Assert.InRange(firstExpiration - serverNow, TimeSpan.FromMinutes(29).TotalMilliseconds, TimeSpan.FromMinutes(30).TotalMilliseconds);
                // A difference of exactly 600,000 ms shows that the second URI used the earlier
                // server reading plus the ten minutes advanced on the manual clock; a fresh
                // reading from the service would not include that manual advance.
                Assert.Equal(firstExpiration + (long)TimeSpan.FromMinutes(10).TotalMilliseconds, Expiration(second));

                // Dropping the base URL leaves the path, the query and the signature, which is the
                // text that BUNDLE_OPTIONS begins.
                string request = second.OriginalString.Substring(service.BaseUrl.Length);
                int signatureStart = request.IndexOf("&signature=", StringComparison.Ordinal);
                // Everything before &signature= is the text that was signed, including the
                // expiration parameter.
                string signed = request.Substring(0, signatureStart);
                Assert.Equal(BUNDLE_OPTIONS + "&expiration=" + Expiration(second), signed);
                // The private static key is read by reflection so the test can compute the
                // signature itself instead of relying on UrlEncoder's output.
                byte[] key = (byte[])typeof(UrlEncoder).GetField("SECRETKEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                using (var hmac = new System.Security.Cryptography.HMACSHA1(key))
                {
                    // HMAC-SHA1 over the UTF-8 bytes, Base64 encoded, then passed through
                    // Uri.EscapeDataString, which percent-escapes the '+', '/' and '=' that Base64
                    // can produce.
                    string expected = Uri.EscapeDataString(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))));
                    Assert.Equal(expected, request.Substring(signatureStart + "&signature=".Length));
                }
            }

            // A URI signed on its own has its signature escaped the same way, so its padding
            // reaches the server as %3D.
            Uri signedUri = UrlUtil.AddSignature(new Uri("http://localhost/bundle/server.info/"));
            // An HMAC-SHA1 digest is 20 bytes, which Base64 turns into 28 characters ending in a
            // single '=' pad, so an escaped signature of that kind always ends in %3D.
            Assert.EndsWith("%3D", signedUri.OriginalString);
        }

        [Fact]
        public void UnlockRefusedByTheServerStaysLocked()
        {
            using (var service = new SongsService(Catalogues.Nursery))
            {
                var factory = new RequestFactory { BaseServerUrl = service.BaseUrl, Sku = "kidsKaraoke" };
                var unlockSystem = new UnlockSystem("device-1", factory);
                bool stored = false;
                // The second delegate records whether it was ever called, so the last assertion
                // shows the refused unlock asked it for no stream; the first delegate hands back
                // null.
                unlockSystem.SetDelegate(() => null, () => { stored = true; return new MemoryStream(); });
                unlockSystem.Load();

                // The code is one the Nursery service refuses, so this covers the path from a
                // server refusal to the unlock state, not a network failure.
                Assert.Equal(ValidationError.InvalidPromoCodeOrSku, Settle.Error(unlockSystem.Unlock("ABCD1234")));
                Assert.False(unlockSystem.IsUnlocked);
                Assert.False(stored);
            }
        }

        [Fact]
        public void PromoCodeAnswersMapToTheirValidationErrors()
        {
            using (var listener = new PromoServer())
            {
                var factory = new RequestFactory { BaseServerUrl = listener.Url, Sku = "kidsKaraoke" };
                // Each call builds its own ValidatePromoCodeRequest from the factory and sends the
                // code with the same sku.
                Func<string, Promise<StingrayVoid, ValidationError>> validate =
                    code => factory.Create<ValidatePromoCodeRequest>().SendRequest(code, "kidsKaraoke");

                Assert.Equal(ValidationError.InvalidPromoCodeOrSku, Settle.Error(validate("invalid")));
                Assert.Equal(ValidationError.PromoCodeExpired, Settle.Error(validate("expired")));
                Assert.Equal(ValidationError.PromoCodeMaxUse, Settle.Error(validate("maxuse")));
                // An error type the client does not map and a body that is not XML at all both
                // fall back to UnknownExeption.
                Assert.Equal(ValidationError.UnknownExeption, Settle.Error(validate("other")));
                Assert.Equal(ValidationError.UnknownExeption, Settle.Error(validate("unreadable")));
                // Only the plain <rs>OK</rs> answer is expected to settle with a value.
                Settle.Value(validate("ok"));

                // FreePort returns a port that was just released, so nothing listens there. The
                // failed connection must map to UnableToConctactServer, not to UnknownExeption.
                var unreachable = new RequestFactory { BaseServerUrl = "http://127.0.0.1:" + FreePort(), Sku = "kidsKaraoke" };
                Assert.Equal(ValidationError.UnableToConctactServer,
                    Settle.Error(unreachable.Create<ValidatePromoCodeRequest>().SendRequest("ok", "kidsKaraoke")));
            }
        }

        /// <summary>
        /// Reads the digits between "expiration=" and the next '&amp;', so another parameter must
        /// follow, as &amp;signature= does in a bundle URI. For
        /// "...&amp;expiration=1234&amp;signature=..." it returns 1234.
        /// </summary>
        private static long Expiration(Uri uri)
        {
            string query = uri.OriginalString;
            int start = query.IndexOf("expiration=", StringComparison.Ordinal) + "expiration=".Length;
            return long.Parse(query.Substring(start, query.IndexOf('&', start) - start));
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose an unused loopback port; stopping the
        /// listener releases it so the caller can bind it.
        /// </summary>
        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        /// <summary>
        /// Answers the server time, and each promo code with the answer its name asks for.
        /// </summary>
        private sealed class PromoServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public PromoServer()
            {
                Url = "http://127.0.0.1:" + FreePort();
                // HttpListener prefixes must end in '/', so the slash is added only to the prefix;
                // Url itself keeps none, ready for the client to append paths.
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                // Start runs before Serve is launched, so IsListening is already true when the
                // loop first tests it.
                Task.Run(Serve);
            }

            public string Url { get; private set; }

            public void Dispose()
            {
                // Closing the listener makes the pending GetContextAsync fail, which ends Serve
                // through its catch.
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
                    string path = context.Request.Url.AbsolutePath;
                    // The server-time request gets the current UTC time in milliseconds as datems.
                    // Any other path is treated as a promo check, whose code is the element at
                    // index 3 after splitting on '/': "/a/b/maxuse" splits into "", "a", "b",
                    // "maxuse" and gives "maxuse".
                    string body = path.StartsWith("/bundle/server.info/", StringComparison.Ordinal)
                        ? "<rs><serverInfos datems=\"" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\" /></rs>"
                        : Answer(path.Split('/')[3]);
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/xml";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    // Closing the response sends it. The loop then waits for the next request, so
                    // requests are answered one at a time.
                    context.Response.Close();
                }
            }

            private static string Answer(string code)
            {
                switch (code)
                {
                    case "invalid": return Error("com.stingray.bundle.InvalidPromoCodeException");
                    case "expired": return Error("com.stingray.bundle.OutOfDatePromoCodeException");
                    case "maxuse": return Error("com.stingray.bundle.OutOfUsePromoCodeException");
                    case "other": return Error("com.stingray.bundle.SomethingElseException");
                    case "ok": return "<rs>OK</rs>";
                    // Any other code, such as "unreadable", gets a body that is not XML.
                    default: return "not xml";
                }
            }

            private static string Error(string type)
            {
                return "<rs><err t=\"" + type + "\" /></rs>";
            }
        }
    }
}
