using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// The app's runs are timed by the clock, and the unlock test runs the app in this process, whose
// main looper and statics it owns: one at a time, so that they do not slow or disturb each other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenroVik.Android.Tests
{
    /// <summary>
    /// Tests that give the app a data folder of its own, made empty and deleted after the test.
    /// </summary>
    public abstract class AppDataTests : IDisposable
    {
        protected readonly string data = Path.Combine(Path.GetTempPath(), "zenrovik-app-" + Guid.NewGuid().ToString("N"));

        protected AppDataTests()
        {
            Directory.CreateDirectory(data);
        }

        public void Dispose()
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// The app started by the built host (dotnet AndroidHost.dll --data dir) in a process of its
    /// own: commands go to its standard input, and its output is read up to the "> ok" that ends
    /// each command.
    /// </summary>
    internal sealed class AppDriver : IDisposable
    {
        private static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ScreenTimeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// The main menu once laid out: its first layout places its views and hides the back
        /// button, and a screen taken between its inflation and that layout still shows it unset.
        /// </summary>
        public const string MenuLaidOut = "#MainMenuView @0,0 1280x720";

        private readonly Process process;
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        private readonly List<string> log = new List<string>();

        private AppDriver(string dataDirectory)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = dataDirectory
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(dataDirectory);
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lines.Add("stderr: " + e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>
        /// Everything the app printed so far (its log, the analytics lines, the command answers).
        /// </summary>
        public IReadOnlyList<string> Log
        {
            get { lock (log) { return log.ToList(); } }
        }

        /// <summary>
        /// Starts the app on the data folder and waits until it has started.
        /// </summary>
        public static AppDriver Start(string dataDirectory)
        {
            var driver = new AppDriver(dataDirectory);
            driver.ReadUntilOk();
            return driver;
        }

        /// <summary>
        /// Sends one command and returns what it printed before its "> ok".
        /// </summary>
        public IList<string> Send(string command)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return ReadUntilOk();
        }

        /// <summary>
        /// Sends the commands at once, so the host runs each right after the one before, and
        /// returns what each printed before its "> ok".
        /// </summary>
        public IList<string>[] SendTogether(params string[] commands)
        {
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return commands.Select(command => ReadUntilOk()).ToArray();
        }

        /// <summary>
        /// The screen, asked for again every 100 ms until a line matches; the test fails when none
        /// has within 15 s.
        /// </summary>
        public IList<string> ScreenUntil(Func<string, bool> match)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                var screen = Send("screen");
                if (screen.Any(match))
                    return screen;
                Xunit.Assert.True(watch.Elapsed < ScreenTimeout, "No line of the screen matched:" + Environment.NewLine + string.Join(Environment.NewLine, screen));
                Send("wait 100");
            }
        }

        /// <summary>
        /// The host's uptime in a line such as "Screen (uptime 1234 ms)".
        /// </summary>
        public static long Uptime(string line)
        {
            var start = line.IndexOf("(uptime ", StringComparison.Ordinal) + 8;
            return long.Parse(line.Substring(start, line.IndexOf(" ms)", start, StringComparison.Ordinal) - start), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The host's uptime when it printed this screen.
        /// </summary>
        public static long ScreenUptime(IList<string> screen)
        {
            return Uptime(screen.First(line => line.StartsWith("Screen (uptime ", StringComparison.Ordinal)));
        }

        /// <summary>
        /// The alpha of the view on a screen line: 1 when the line shows none.
        /// </summary>
        public static float Alpha(string line)
        {
            return line.Contains(" alpha=") ? float.Parse(line.Split(" alpha=")[1].Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) : 1f;
        }

        /// <summary>
        /// The image of an image view's screen line ("image=category_15").
        /// </summary>
        public static string Image(string line)
        {
            return line.Split("image=")[1].Split(' ')[0];
        }

        private IList<string> ReadUntilOk()
        {
            var output = new List<string>();
            var watch = Stopwatch.StartNew();
            while (true)
            {
                if (!lines.TryTake(out var line, 100))
                {
                    if (watch.Elapsed > CommandTimeout || (process.HasExited && lines.Count == 0))
                        throw new InvalidOperationException("The host gave no \"> ok\"" + (process.HasExited ? " (it ended)" : " in time") + ". Its output:" + Environment.NewLine + string.Join(Environment.NewLine, Log));
                    continue;
                }
                lock (log)
                {
                    log.Add(line);
                }
                if (line == "> ok")
                    return output;
                if (line.StartsWith("> error", StringComparison.Ordinal))
                    throw new InvalidOperationException(line + Environment.NewLine + string.Join(Environment.NewLine, Log));
                output.Add(line);
            }
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    process.StandardInput.Close();
                    if (!process.WaitForExit(10000))
                        process.Kill(true);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
        }
    }
}
