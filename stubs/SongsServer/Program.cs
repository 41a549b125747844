// Stand-in for the songs web service that ZenroVik core talks to. It serves, on 127.0.0.1 only:
// /bundle/server.info/, /bundle/get.bundle/{sku}, the song files the bundle lists,
// /bundle/song.play.log/{sku}/{device}/{platform}, /bundle/validate.promo/{code}/{sku} (always
// refused) and /bundle/get.legal/{sku}/{lang}/{type}. Any path part before /bundle/ (the app's
// base URL has one) is taken as the path base, and Kestrel also takes proxy-style absolute-form
// requests, so http_proxy may point at it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace SongsServer
{
    public static class Program
    {
        private const string DEFAULT_URL = "http://127.0.0.1:5080";

        /// <summary>
        /// Arguments: --urls http://127.0.0.1:PORT (default port 5080) and --catalogue PATH
        /// (default: catalogue.xml beside the program).
        /// </summary>
        public static void Main(string[] args)
        {
            string cataloguePath = Path.Combine(AppContext.BaseDirectory, "catalogue.xml");
            var hostArgs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--catalogue" && i + 1 < args.Length)
                {
                    cataloguePath = args[++i];
                }
                else
                {
                    hostArgs.Add(args[i]);
                }
            }
            Create(hostArgs.ToArray(), cataloguePath, new List<string>()).Run();
        }

        /// <summary>
        /// Starts the service in this process (a port of 0 picks a free one; see Server.Url).
        /// Disposing the result stops it.
        /// </summary>
        public static Server Start(string url, string cataloguePath)
        {
            var plays = new List<string>();
            WebApplication app = Create(new[] { "--urls", url }, cataloguePath, plays);
            app.StartAsync().GetAwaiter().GetResult();
            return new Server(app, plays);
        }

        private static WebApplication Create(string[] args, string cataloguePath, List<string> plays)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DEFAULT_URL);
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();

            app.Use((context, next) =>
            {
                string path = context.Request.Path.Value ?? "";
                int bundle = path.IndexOf("/bundle/", StringComparison.Ordinal);
                if (bundle > 0)
                {
                    context.Request.PathBase = context.Request.PathBase.Add(path.Substring(0, bundle));
                    context.Request.Path = path.Substring(bundle);
                }
                return next(context);
            });
            app.UseRouting();

            // Not signed: the client needs this answer to sign the others.
            app.Map("/bundle/server.info/", () =>
                Xml(new XElement("rs", new XElement("serverInfos",
                    new XAttribute("datems", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())))));

            app.Map("/bundle/get.bundle/{sku}", (HttpRequest request, string sku) =>
            {
                if (!IsSigned(request))
                {
                    return Refused();
                }
                string[] dataOptions = request.Query["dataoptions"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
                string fileBaseUrl = request.Scheme + "://" + request.Host + request.PathBase;
                return Xml(Catalogue.Load(cataloguePath).Bundle(sku, fileBaseUrl, dataOptions));
            });

            // The files are fetched with the plain URLs the bundle lists, so they are not signed.
            app.Map("/bundle/song.file/{id}/{name}", (string id, string name) =>
            {
                byte[] data = Catalogue.Load(cataloguePath).File(id, name);
                return data == null ? Results.NotFound() : Results.Bytes(data, Catalogue.ContentType(name));
            });

            // The body is "loginfo=" then "sid=..,dp=..,mt=..,dt=..,apptype=..;" per play, not
            // form-encoded, so it is read as it comes.
            app.MapPost("/bundle/song.play.log/{sku}/{device}/{platform}", async (HttpRequest request, string sku, string device, string platform) =>
            {
                if (!IsSigned(request))
                {
                    return Refused();
                }
                string body = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
                const string prefix = "loginfo=";
                string logInfo = body.StartsWith(prefix, StringComparison.Ordinal) ? body.Substring(prefix.Length) : "";
                foreach (string item in logInfo.Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    string play = sku + " " + device + " " + platform + " " + item;
                    lock (plays)
                    {
                        plays.Add(play);
                    }
                    Console.WriteLine("SongsServer: play logged: " + play);
                }
                return Xml(new XElement("rs", "OK"));
            });

            app.Map("/bundle/validate.promo/{code}/{sku}", (HttpRequest request) =>
                IsSigned(request)
                    ? Xml(new XElement("rs", new XElement("err",
                        new XAttribute("t", "com.stingray.bundle.InvalidPromoCodeException"))))
                    : Refused());

            app.Map("/bundle/get.legal/{sku}/{lang}/{type}", (string sku, string lang, string type) =>
                Results.Content(
                    "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Legal document " + WebUtility.HtmlEncode(type) +
                    "</title></head><body><h1>Legal document " + WebUtility.HtmlEncode(type) + "</h1><p>" +
                    WebUtility.HtmlEncode(sku) + " (" + WebUtility.HtmlEncode(lang) + ")</p></body></html>\n",
                    "text/html; charset=utf-8"));

            return app;
        }

        /// <summary>
        /// A signed request carries an expiration (Unix milliseconds) still in the future and a
        /// signature. The key is the maker's, so only its presence is checked.
        /// </summary>
        private static bool IsSigned(HttpRequest request)
        {
            long expiration;
            return long.TryParse(request.Query["expiration"], NumberStyles.None, CultureInfo.InvariantCulture, out expiration)
                && DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < expiration
                && !string.IsNullOrEmpty(request.Query["signature"]);
        }

        private static IResult Refused()
        {
            return Results.Text("Expired or unsigned request.", statusCode: StatusCodes.Status403Forbidden);
        }

        private static IResult Xml(XElement element)
        {
            return Results.Content(element.ToString(SaveOptions.DisableFormatting), "application/xml; charset=utf-8");
        }
    }

    /// <summary>
    /// The service started in process by Program.Start.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly WebApplication app;
        private readonly List<string> plays;

        internal Server(WebApplication app, List<string> plays)
        {
            this.app = app;
            this.plays = plays;
        }

        /// <summary>
        /// The address it listens on, with the port it really got.
        /// </summary>
        public string Url
        {
            get { return app.Urls.First(); }
        }

        /// <summary>
        /// The plays logged so far, one each: sku, device, platform, then the play as posted.
        /// </summary>
        public IReadOnlyList<string> Plays
        {
            get
            {
                lock (plays)
                {
                    return plays.ToArray();
                }
            }
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
