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
        public void AStartWithoutTheCurrentVersionSavedReplacesTheFileIndexAnUnreadableStatusFileIsResetAndAnUnknownCategoryIsLeftOut()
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

            // An index saved by another version is replaced as well.
            var prefs = Path.Combine(data, "shared_prefs", "MainActivity.xml");
            var preferences = XDocument.Load(prefs);
            preferences.Root.Elements("int").Single(e => (string)e.Attribute("name") == "version").SetAttributeValue("value", "7");
            preferences.Save(prefs);
            File.WriteAllText(Path.Combine(files, "FileSystem.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><FileInfoCollection fileCount=\"0\"></FileInfoCollection>");
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
            }
            Assert.Contains("name=\"cMix765\"", File.ReadAllText(Path.Combine(files, "FileSystem.xml")));
            Assert.Contains("value=\"1\"", File.ReadAllText(prefs));

            // A category the app has no card for is left out of the menu. (The index keeps each
            // file's size, which the new text must have there too.)
            var categoryStatus = Path.Combine(files, "PackageCategoryStatus.xml");
            File.WriteAllText(categoryStatus, File.ReadAllText(categoryStatus).Replace("<Items>",
                "<Items><Item key=\"20\" name=\"Sea Songs\" weight=\"5\"><PackageKeys><PackageKey>765</PackageKey></PackageKeys></Item>"));
            var index = XDocument.Load(Path.Combine(files, "FileSystem.xml"));
            index.Root.Elements("FileInfo").Single(e => (string)e.Attribute("name") == "PackageCategoryStatus.xml")
                .SetAttributeValue("size", new FileInfo(categoryStatus).Length);
            index.Save(Path.Combine(files, "FileSystem.xml"));
            using (var app = AppDriver.Start(data))
            {
                var menu = app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
                Assert.Equal(5, menu.Count(line => line.Contains("image=category_")));
            }
            Assert.Contains("key=\"20\"", File.ReadAllText(categoryStatus));
        }
    }
}
