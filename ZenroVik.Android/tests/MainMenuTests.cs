using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenroVik.Android.Tests
{
    /// <summary>
    /// The main menu: a tap on a category card scrolls down to its songs, the back button, a tap
    /// over the category cards or the Back key scroll up to the categories; the info button opens
    /// the info dialog with the legal documents' links; the Back key elsewhere pops the page or
    /// sends the app to the background.
    /// </summary>
    public class MainMenuTests : AppDataTests
    {
        // The menu's scroll range on the 1280x720 screen: the container's height less the screen's.
        private const string SongList = "scroll=0,454";

        [Fact]
        public void ACategoryTapScrollsDownToItsSongsAndTheBackButtonOrATapOverTheCardsScrollsUp()
        {
            using (var app = AppDriver.Start(data))
            {
                var menu = app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
                Assert.Equal(0f, Alpha(menu, "#BackButton"));

                // The middle card, Action Songs: its songs, its neighbours faded, the back button shown.
                app.Send("tap CategorieCarouselView");
                var songs = UntilSongList(app);
                Assert.Equal(new[] { "Pat-A-Cake", "Ten In A Bed", "Eentsy Weentsy Spider", "Skip To My Lou" }, Songs(songs));
                Assert.Equal(new[] { "category_15 1", "category_17 0", "category_19 1", "category_18 0", "category_16 1" }, Cards(songs));
                Assert.Equal(1f, Alpha(songs, "#BackButton"));
                Assert.Equal(0f, Alpha(songs, "#RightArrow"));

                // The next song, then the back button and a tap on the card at once after it,
                // which counts for nothing.
                app.Send("tap 1090 490");
                app.ScreenUntil(line => line.Contains("desc=\"Eentsy Weentsy Spider\" @413.5,"));
                app.SendTogether("tap BackButton", "tap 640 130");
                var categories = UntilCategoryList(app);
                Assert.All(Cards(categories), card => Assert.EndsWith(" 1", card));
                Assert.Equal(0f, Alpha(categories, "#BackButton"));
                Assert.Equal(1f, Alpha(categories, "#RightArrow"));

                // The same category again keeps its songs where they were; a tap over the faded
                // card beside (the carousel hider's area) goes back up.
                app.Send("tap CategorieCarouselView");
                Assert.Equal("Eentsy Weentsy Spider", Centred(UntilSongList(app)));
                app.Send("tap 1100 150");
                UntilCategoryList(app);

                // Another category (a tap beside the middle card brings the next one there): its
                // songs, centred on the middle one.
                app.Send("tap 1100 380");
                app.ScreenUntil(line => line.Contains("image=category_18 @300,40 "));
                app.Send("tap CategorieCarouselView");
                songs = UntilSongList(app);
                Assert.Equal(new[] { "Ten In A Bed", "Three Blind Mice", "Five Little Monkeys", "Alphabet Song" }, Songs(songs));
                Assert.Equal(new[] { "category_15 1", "category_17 1", "category_19 0", "category_18 1", "category_16 0" }, Cards(songs));
                Assert.Equal("Three Blind Mice", Centred(songs));

                // An upward swipe over the cards keeps the songs; a downward one (a fling) goes back up.
                app.Send("swipe 640 240 640 40");
                app.Send("wait 300");
                Assert.Contains(app.Send("screen"), line => line.Contains("#ScrollView") && line.Contains(SongList));
                app.Send("swipe 640 40 640 240");
                UntilCategoryList(app);
            }
        }

        [Fact]
        public void TheInfoButtonOpensTheLegalDocumentsLinksUntilClosed()
        {
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));

                app.Send("tap InfoButton");
                var screen = app.Send("screen");
                var dialog = screen.SkipWhile(line => line != "Window").ToList();
                Assert.Equal(6, dialog.Count(line => line.TrimStart().StartsWith("TextView ", StringComparison.Ordinal)));
                const string legal = "desc=\"https://stage-www.songs-service.example/donke-web/bundle/get.legal/kidsKaraoke/en/";
                // Each link shows its title (an empty text shows none) and holds its address.
                var titles = new[] { ZenroVik.Resources.Strings.TermsAndConditions, ZenroVik.Resources.Strings.PrivacyPolicy, ZenroVik.Resources.Strings.Copyright };
                Assert.Equal(
                    titles.Select((title, type) => "TextView" + (string.IsNullOrEmpty(title) ? "" : " \"" + title + "\"") + " " + legal + type + "\""),
                    dialog.Where(line => line.Contains(legal)).Select(line => line.Trim().Split(" @")[0]));

                app.Send("tap button2");
                screen = app.Send("screen");
                Assert.DoesNotContain("Window", screen);
                Assert.Contains(screen, line => line.Contains("desc=\"MainMenu\""));
            }
        }

        [Fact]
        public void TheBackKeyPopsTheTitlePageThenLeavesTheSongsThenSendsTheAppToTheBackground()
        {
            using (var app = AppDriver.Start(data))
            {
                app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));

                // Lullabies, two cards to the right, and its unlocked song beside the middle one.
                app.Send("tap 1100 380");
                app.ScreenUntil(line => line.Contains("image=category_18 @300,40 "));
                app.Send("tap 1100 380");
                app.ScreenUntil(line => line.Contains("image=category_16 @300,40 "));
                app.Send("tap CategorieCarouselView");
                UntilSongList(app);
                app.Send("tap 1090 490");
                app.ScreenUntil(line => line.Contains("desc=\"Twinkle, Twinkle Little Star\" @413.5,"));
                app.Send("tap SongCarouselView");
                app.ScreenUntil(line => line.Contains("desc=\"KaraokePlayerTitle\""));

                app.Send("back");
                var menu = app.Send("screen");
                Assert.DoesNotContain(menu, line => line.Contains("desc=\"KaraokePlayerTitle\""));
                Assert.Contains(menu, line => line.Contains("#ScrollView") && line.Contains(SongList));

                app.Send("back");
                UntilCategoryList(app);

                app.Send("back");
                Assert.Contains("(the app is in the background)", app.Send("screen"));
                Assert.Contains("Analytics: LogEvent app_stop", app.Log.Last(line => line.StartsWith("Analytics: LogEvent app_", StringComparison.Ordinal)));
                app.Send("foreground");
                Assert.Equal(0f, Alpha(app.Send("screen"), "#BackButton"));
            }
        }

        internal static IList<string> UntilSongList(AppDriver app)
        {
            return app.ScreenUntil(line => line.Contains("#ScrollView") && line.Contains(SongList));
        }

        private static IList<string> UntilCategoryList(AppDriver app)
        {
            return app.ScreenUntil(line => line.Contains("#ScrollView") && !line.Contains("scroll="));
        }

        /// <summary>
        /// The alpha of the view on the line with this id: 1 when the screen shows none.
        /// </summary>
        private static float Alpha(IList<string> screen, string id)
        {
            return AppDriver.Alpha(screen.First(line => line.Contains(id + " ")));
        }

        /// <summary>
        /// Each category card in carousel order: its image and its alpha ("category_15 1").
        /// </summary>
        private static string[] Cards(IList<string> screen)
        {
            return screen.Select((line, i) => (line, i))
                .Where(card => card.line.Contains("CategoriesItemView"))
                .Select(card => AppDriver.Image(screen[card.i + 1]) + " " + AppDriver.Alpha(card.line).ToString(System.Globalization.CultureInfo.InvariantCulture))
                .ToArray();
        }

        private static string[] Songs(IList<string> screen)
        {
            return screen.Where(line => line.Contains("SongItemView")).Select(line => line.Split("desc=\"")[1].Split('"')[0]).ToArray();
        }

        /// <summary>
        /// The song card in the middle of the screen.
        /// </summary>
        private static string Centred(IList<string> screen)
        {
            return Songs(screen.Where(line => line.Contains(" @413.5,")).ToList()).Single();
        }
    }
}
