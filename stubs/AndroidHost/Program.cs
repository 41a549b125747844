// Stand-in for the Android system (not Android): the start of the app. It starts the app and
// reads one command per line on standard input; after each it prints "> ok" (or "> error: ..."),
// so a driving process knows when to go on. The app's log (logcat) goes to the console.
//
//   tap <id name>   a touch at the centre of the first visible view with that Resource.Id
//   swipe <x1> <y1> <x2> <y2> [ms]   a touch moved along the line over ms (100 by default)
//   back            the Back key
//   background      the app leaves the screen (OnPause, OnStop)
//   foreground      the app comes back (OnRestart, OnStart, OnResume)
//   wait <ms>       lets the app run for that long
//   screen          prints the visible view tree
//   quit            ends the program (as does the end of the input)
using System;
using System.Globalization;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>
        /// Arguments: --data &lt;dir&gt;, the app's data folder (else $ANDROID_DATA_DIR, else
        /// ./android-data).
        /// </summary>
        public static int Main(string[] args)
        {
            string dataDirectory = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDirectory = args[++i];
                }
            }

            var host = new Host();
            try
            {
                host.Start(dataDirectory);
            }
            catch (Exception ex)
            {
                Console.WriteLine("E/AndroidRuntime: the app did not start" + Environment.NewLine + ex);
                Console.WriteLine("> error: the app did not start");
                return 1;
            }
            Console.WriteLine("> ok");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                if (parts[0] == "quit")
                {
                    Console.WriteLine("> ok");
                    break;
                }

                try
                {
                    Execute(host, parts[0], parts.Length > 1 ? parts[1].Trim() : null);
                    Console.WriteLine("> ok");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("> error: " + (ex.InnerException ?? ex).Message);
                }
            }
            return 0;
        }

        private static void Execute(Host host, string command, string argument)
        {
            switch (command)
            {
                case "tap":
                    var point = (argument ?? throw new ArgumentException("tap needs an id name or x y")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (point.Length == 2)
                    {
                        host.TapAt(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        host.Tap(argument);
                    }
                    break;
                case "swipe":
                    var ends = Array.ConvertAll((argument ?? throw new ArgumentException("swipe needs x1 y1 x2 y2 [ms]")).Split(' ', StringSplitOptions.RemoveEmptyEntries), n => float.Parse(n, CultureInfo.InvariantCulture));
                    host.Swipe(ends[0], ends[1], ends[2], ends[3], ends.Length > 4 ? (int)ends[4] : 100);
                    break;
                case "back":
                    host.Back();
                    break;
                case "background":
                    host.Background();
                    break;
                case "foreground":
                    host.Foreground();
                    break;
                case "wait":
                    host.Wait(int.Parse(argument ?? "0", CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    Console.Write(host.Screen());
                    break;
                default:
                    throw new ArgumentException("unknown command " + command + " (tap <id> or tap <x> <y>, swipe <x1> <y1> <x2> <y2> [ms], back, background, foreground, wait <ms>, screen, quit)");
            }
        }
    }
}
