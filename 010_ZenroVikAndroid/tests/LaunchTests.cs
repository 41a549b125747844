using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ZenroVik.Android.Tests
{
    /// <summary>
    /// The launch: the first start sets up the data folder (FileSystem.xml, the package and
    /// category status files, the saved version), the splash screen shows for 1.5 s, then the
    /// main menu with the category cards in weight order; a later start keeps the files.
    /// </summary>
    public class LaunchTests : AppDataTests
    {
        [Fact]
        public void FirstStartSetsUpTheDataThenTheSplashGivesWayToTheCategoriesAndASecondStartKeepsTheFiles()
        {
            var files = Path.Combine(data, "files");
            string[] statusFiles = { "FileSystem.xml", "PackageStatus.xml", "PackageCategoryStatus.xml" };
            using (var app = AppDriver.Start(data))
            {
                var displayed = AppDriver.Uptime(app.Log.Single(line => line.Contains("Displayed ")));
                // The activity shows its splash page ("SplashScreen"), then the setup shows the
                // splash model's page ("Splash"), whose 1.5 s start after the activity is resumed.
                // (A machine too loaded to print the screen within those 1.5 s may see the menu.)
                var splash = app.Send("screen");
                if (AppDriver.ScreenUptime(splash) < displayed + 1400)
                {
                    Assert.Contains(splash, line => line.Contains("desc=\"Splash"));
                    Assert.DoesNotContain(splash, line => line.Contains("#MainMenuView"));
                }

                var menu = app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
                Assert.InRange(AppDriver.ScreenUptime(menu) - displayed, 1500, 10000);
                Assert.DoesNotContain(menu, line => line.Contains("desc=\"Splash"));
                Assert.Equal(
                    new[] { "category_15", "category_17", "category_19", "category_18", "category_16" },
                    menu.Where(line => line.Contains("image=category_")).Select(AppDriver.Image));
            }

            Assert.All(statusFiles, name => Assert.True(File.Exists(Path.Combine(files, name)), name));
            var version = XDocument.Load(Path.Combine(data, "shared_prefs", "MainActivity.xml")).Root.Elements("int").Single(e => (string)e.Attribute("name") == "version");
            Assert.Equal("1", (string)version.Attribute("value"));

            var written = statusFiles.ToDictionary(name => name, name => File.GetLastWriteTimeUtc(Path.Combine(files, name)));
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
            }
            Assert.All(statusFiles, name => Assert.Equal(written[name], File.GetLastWriteTimeUtc(Path.Combine(files, name))));
        }

        [Fact]
        public void AStartWithoutASavedVersionReplacesTheFileIndexAndAnUnreadableStatusFileIsReset()
        {
            var files = Path.Combine(data, "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(files, "FileSystem.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><FileInfoCollection fileCount=\"0\"></FileInfoCollection>");
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
            }
            Assert.Contains("name=\"cMix765\"", File.ReadAllText(Path.Combine(files, "FileSystem.xml")));

            File.WriteAllText(Path.Combine(files, "PackageStatus.xml"), "not a status file");
            using (var app = AppDriver.Start(data))
            {
                var menu = app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
                Assert.Equal(5, menu.Count(line => line.Contains("image=category_")));
                Assert.Contains(app.Log, line => line.Contains("Could not properly load the XML file : PackageStatus.xml"));
            }
            Assert.Contains("key=\"765\"", File.ReadAllText(Path.Combine(files, "PackageStatus.xml")));
        }
    }
}
