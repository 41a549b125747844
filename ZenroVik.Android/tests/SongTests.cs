using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ZenroVik.Android.Tests
{
    /// <summary>
    /// The songs: a tap on an unlocked song opens its title page, which fades in and out and then
    /// opens the player; the player plays the voice mix and draws the KML lyrics in time, with its
    /// seek bar, timers, play/pause, restart and back; each play is reported to analytics.
    /// </summary>
    public class SongTests : AppDataTests
    {
        // The seek bar on the 1280x720 screen: from x 82, 1116 px wide, at height 604.
        private const float SeekBarLeft = 82, SeekBarWidth = 1116, SeekBarY = 604;

        [Fact]
        public void AnUnlockedSongOpensItsTitlePageWhoseFadesPauseInTheBackgroundThenThePlayer()
        {
            using (var app = AppDriver.Start(data))
            {
                OpenTwinkleTwinkle(app);
                // Once the title page is laid out its fades have started: the app then spends 3 s
                // in the background.
                var title = app.ScreenUntil(line => line.Contains("#ks_frame") && !line.Contains(" 0x0"));
                app.Send("background");
                app.Send("wait 3000");
                app.Send("foreground");

                var shown = app.ScreenUntil(line => line.Contains("#ks_frame") && AppDriver.Alpha(line) == 1f);
                Assert.Contains(shown, line => line.Contains("desc=\"KaraokePlayerTitle\""));
                Assert.All(
                    new[] { "#title \"TWINKLE, TWINKLE LITTLE STAR\"", "#artist \"TRADITIONAL\"", "#year \"-\"", "#duration \"1:28\"", "#key \"D\"" },
                    text => Assert.Contains(shown, line => line.Contains(text)));

                // Fade-in, 2.9 s in full and fade-out take 5 s; the 3 s in the background held them.
                var player = app.ScreenUntil(line => line.Contains("desc=\"KaraokePlayer\""));
                Assert.DoesNotContain(player, line => line.Contains("#ks_frame"));
                Assert.Contains(player, line => line.Contains("#textViewTitleTtaPlayer \"Twinkle, Twinkle Little Star\""));
                Assert.InRange(AppDriver.ScreenUptime(player) - AppDriver.ScreenUptime(title), 6500, 20000);
            }
        }

        [Fact]
        public void ThePlayerDrawsTheLyricsInTimeAndItsControlsPauseSeekHideRestartAndGoBack()
        {
            using (var app = AppDriver.Start(data))
            {
                OpenTwinkleTwinkle(app);
                // Playing, then a tap on the bar at 1.2 s, before the first line at 2 s: that line
                // shown and not yet sung, the cue bar running under it, the break's dots, the times.
                UntilPlaying(app, 1);
                var start = app.SendTogether(TapOnSeekBar(1.2f / 88), "screen")[1];
                Assert.InRange(Progress(start), 1150, 1950);
                Assert.Equal("0:01", Text(start, "#textViewCurrentTimePlay"));
                Assert.Equal("1:28", Text(start, "#textViewTimeTotalPlay"));
                Assert.Equal(("TWINKLE, TWINKLE, LITTLE STAR,", string.Empty), Lines(start)[0]);
                Assert.Contains(start, line => line.Contains("KaraokeCueBarView"));
                Assert.Contains(start, line => line.Contains("KaraokeBreakView \"●"));

                // Pause holds the bar and shows the play image; play goes on.
                var paused = app.SendTogether("tap imageButtonControlPlayerPause", "screen")[1];
                Assert.Equal("karaoke_btn_play", Image(paused, "#imageButtonControlPlayerPause"));
                app.Send("wait 500");
                Assert.Equal(Progress(paused), Progress(app.Send("screen")));
                app.Send("tap imageButtonControlPlayerPause");

                // A tap half way along the bar: the lyrics at 44 s (the fourth line being sung,
                // the three before it coloured), then the audio goes on from there.
                var seek = app.SendTogether(TapOnSeekBar(0.5f), "screen")[1];
                Assert.InRange(Progress(seek), 43500, 45000);
                Assert.Equal("0:44", Text(seek, "#textViewCurrentTimePlay"));
                var lines = Lines(seek);
                Assert.All(lines.Take(3), line => Assert.Equal(line.Text, line.Colored));
                Assert.Equal("LIKE A DIAMOND IN THE SKY.", lines[3].Text);
                Assert.StartsWith("LIKE", lines[3].Colored);
                Assert.NotEqual(lines[3].Text, lines[3].Colored);
                app.Send("wait 1000");
                Assert.InRange(Progress(app.Send("screen")), 44800, 47500);

                // 4 s without a touch hide the controls; a tap on the lyrics brings them back.
                var hidden = app.ScreenUntil(line => line.Contains("#linearLayoutControls alpha=0 "));
                Assert.Contains(hidden, line => line.Contains("#imageButtonControlPlayerBack") && line.Contains("alpha=0 "));
                Assert.Equal("karaoke_btn_pause", Image(hidden, "#imageButtonControlPlayerPause"));
                app.Send("tap 640 300");
                app.ScreenUntil(line => line.Contains("#linearLayoutControls @"));
                app.ScreenUntil(line => line.Contains("#imageButtonControlPlayerRestart") && line.Contains("@592,652 "));

                // Restart goes back to 0; near the end the credits show, at the end play stops and
                // play then starts the song again.
                var restart = app.SendTogether("tap imageButtonControlPlayerRestart", "screen")[1];
                Assert.InRange(Progress(restart), 0, 999);
                Assert.Equal("0:00", Text(restart, "#textViewCurrentTimePlay"));
                var credits = app.SendTogether(TapOnSeekBar(86f / 88), "screen")[1];
                Assert.Contains(credits, line => line.Contains("KaraokeCreditsTextView \"Twinkle, Twinkle Little Star"));
                var end = app.ScreenUntil(line => line.Contains("image=karaoke_btn_play"));
                Assert.Equal(88000, Progress(end));
                var again = app.SendTogether("tap imageButtonControlPlayerPause", "screen")[1];
                Assert.InRange(Progress(again), 0, 999);
                Assert.Equal("karaoke_btn_pause", Image(again, "#imageButtonControlPlayerPause"));

                // Back closes the player: the menu again.
                app.Send("tap imageButtonControlPlayerBack");
                var menu = app.ScreenUntil(line => line.Contains("#MainMenuView"));
                Assert.DoesNotContain(menu, line => line.Contains("desc=\"KaraokePlayer"));
            }
        }

        /// <summary>
        /// Each stop of play (pause, background, back) reports it, and a play under a second is
        /// not reported. (The duet, which needs the full song list, plays in UnlockTests.)
        /// </summary>
        [Fact]
        public void EachPlayIsReportedWhenItStopsAndOnesUnderASecondAreNot()
        {
            using (var app = AppDriver.Start(data))
            {
                OpenTwinkleTwinkle(app);
                UntilPlaying(app, 300);
                app.Send("wait 1700");
                AssertPlay(app.Send("tap imageButtonControlPlayerPause"), 2);

                app.Send("tap imageButtonControlPlayerPause");
                app.Send("wait 300");
                Assert.DoesNotContain(app.Send("tap imageButtonControlPlayerPause"), line => line.Contains("LogEvent Play"));

                app.Send("tap imageButtonControlPlayerPause");
                app.Send("wait 1500");
                AssertPlay(app.Send("background"), 2);
                app.Send("foreground");
                Assert.Equal("karaoke_btn_play", Image(app.Send("screen"), "#imageButtonControlPlayerPause"));

                app.Send("tap imageButtonControlPlayerPause");
                app.Send("wait 1500");
                AssertPlay(app.Send("tap imageButtonControlPlayerBack"), 2);
                app.ScreenUntil(line => line.Contains("#MainMenuView"));
                Assert.Equal(3, app.Log.Count(line => line.Contains("LogEvent Play ")));
            }
        }

        /// <summary>
        /// From the menu to Twinkle, Twinkle Little Star, the one song unlocked in Demo: Nursery
        /// Rhymes, two cards left of the middle, then the song right of the middle one.
        /// </summary>
        private static void OpenTwinkleTwinkle(AppDriver app)
        {
            app.ScreenUntil(line => line.Contains(AppDriver.MenuLaidOut));
            app.Send("tap 100 380");
            app.ScreenUntil(line => line.Contains("image=category_17 @300,40 "));
            app.Send("tap 100 380");
            app.ScreenUntil(line => line.Contains("image=category_15 @300,40 "));
            app.Send("tap CategorieCarouselView");
            MainMenuTests.UntilSongList(app);
            app.Send("tap 1000 490");
            app.ScreenUntil(line => line.Contains("desc=\"Twinkle, Twinkle Little Star\" @413.5,"));
            app.Send("tap SongCarouselView");
        }

        /// <summary>
        /// The player's screen once its fade is over and the seek bar has passed this position.
        /// </summary>
        private static IList<string> UntilPlaying(AppDriver app, int progress)
        {
            return app.ScreenUntil(line => line.Contains("#seekBarControlPlayer progress=") && !line.Contains("progress=0/") && ProgressOf(line) >= progress);
        }

        private static string TapOnSeekBar(float ratio)
        {
            return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", SeekBarLeft + ratio * SeekBarWidth, SeekBarY);
        }

        /// <summary>
        /// The one Play event among these lines: the song, about this many seconds, the voice
        /// (C) mix, the Demo app and the date.
        /// </summary>
        private static void AssertPlay(IList<string> output, int seconds)
        {
            var play = Assert.Single(output, line => line.StartsWith("Analytics: LogEvent Play ", StringComparison.Ordinal));
            var match = Regex.Match(play, @"^Analytics: LogEvent Play \{songId=765, appType=Demo, durationPlay=(\d+), mixType=C, datePlayed=\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\}$");
            Assert.True(match.Success, play);
            Assert.InRange(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), seconds - 1, seconds + 2);
        }

        private static int Progress(IList<string> screen)
        {
            return ProgressOf(screen.Single(line => line.Contains("#seekBarControlPlayer")));
        }

        private static int ProgressOf(string line)
        {
            return int.Parse(line.Split("progress=")[1].Split('/')[0], CultureInfo.InvariantCulture);
        }

        private static string Text(IList<string> screen, string id)
        {
            return screen.Single(line => line.Contains(id + " ")).Split('"')[1];
        }

        private static string Image(IList<string> screen, string id)
        {
            return AppDriver.Image(screen.Single(line => line.Contains(id + " ")));
        }

        /// <summary>
        /// The lyric lines shown: each line's text and its coloured (sung) start.
        /// </summary>
        private static List<(string Text, string Colored)> Lines(IList<string> screen)
        {
            return screen.Where(line => line.TrimStart().StartsWith("KaraokePlayerTextView \"", StringComparison.Ordinal))
                .Select(line => (line.Split('"')[1], line.Contains(" desc=\"") ? line.Split(" desc=\"")[1].Split('"')[0] : string.Empty))
                .ToList();
        }
    }
}
