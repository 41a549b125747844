using System;
using System.IO;
using System.Linq;
using Kml.Player;
using Kml.Player.Interpolation;
using Kml.Renderer;
using Kml.Serialization;
using Xunit;

namespace Kml.Tests
{
    public class KmlPlayerTests
    {
        [Fact]
        public void PlaysASongFrameByFrame()
        {
            var player = new KmlPlayer(KmlSerializer.Deserialize(ReadData("Song.kml")), new KmlPlayerConfig());
            Assert.Equal(20000, player.Song.DurationMs);

            Assert.False(RenderAt(player, 0).TitlePageIsVisible.Value);

            // The two lines of the first page fade in 100 ms apart, from 1600 and 1700 ms.
            var singer = RenderAt(player, 1800).Singers.Single();
            Assert.Equal("HELLO", singer.Lines[0].Text);
            Assert.Equal("WORLD", singer.Lines[1].Text);
            Assert.Equal(0.5f, singer.Lines[0].Opacity.Value, 3);
            Assert.Equal(0.25f, singer.Lines[1].Opacity.Value, 3);

            // The cue bar runs over the second before the first line starts colouring at 3 s.
            singer = RenderAt(player, 2500).Singers.Single();
            Assert.True(singer.CueBar.Visible.Value);
            Assert.Equal(0, singer.CueBar.LineIndex.Value);
            Assert.Equal(0.5f, singer.CueBar.PositionRatio.Value, 3);

            // "HEL" is sung, and the first letter of "LO" (3500-3750 ms) is 40 % lit.
            var line = RenderAt(player, 3600).Singers.Single().Lines[0];
            Assert.True(line.IsActive.Value);
            Assert.Equal(3, line.CurrentLetterIndex.Value);
            Assert.All(line.Syllables[0].Letters, letter => Assert.Equal(1f, letter.Tint.Value));
            Assert.Equal(0.4f, line.Syllables[1].Letters[0].Tint.Value, 3);
            Assert.Equal(0f, line.Syllables[1].Letters[1].Tint.Value);

            // In the gap the break runs from the end of the first page (7900 ms) to the third
            // line, whose text already waits, unseen, in the first slot.
            singer = RenderAt(player, 10000).Singers.Single();
            Assert.Equal(1f, singer.Break.Opacity.Value);
            Assert.Equal(1600f / 3600f, singer.Break.CompletionRatio.Value, 3);
            Assert.Equal("BYE", singer.Lines[0].Text);
            Assert.Equal(0f, singer.Lines[0].Opacity.Value);
            Assert.Equal(-1, singer.Lines[1].LineId.Value);
            Assert.False(singer.CueBar.Visible.Value);

            // The credits follow the last line's fade-out (15400 ms) for their 3 s.
            Assert.Equal(1f, RenderAt(player, 16000).CreditsOpacity.Value);

            var frame = RenderAt(player, 20000);
            Assert.True(player.HasEnded());
            Assert.Equal(0f, frame.CreditsOpacity.Value);
            singer = frame.Singers.Single();
            Assert.All(singer.Lines, slot => Assert.Equal(-1, slot.LineId.Value));
            Assert.All(singer.Lines, slot => Assert.Equal(0f, slot.Opacity.Value));
            Assert.Equal(0f, singer.Break.Opacity.Value);
            Assert.False(singer.CueBar.Visible.Value);
        }

        [Fact]
        public void SeekStaysWithinTheSong()
        {
            var player = new KmlPlayer(KmlSerializer.Deserialize(ReadData("Song.kml")), new KmlPlayerConfig());

            player.Seek(-500);
            Assert.Equal(0, player.CurrentTime);
            Assert.False(player.HasEnded());

            player.Seek(25000);
            Assert.Equal(20000, player.CurrentTime);
            Assert.True(player.HasEnded());

            player.Skip(-1000);
            Assert.Equal(19000, player.CurrentTime);
        }

        [Fact]
        public void RefusesASongWithoutSingers()
        {
            // An empty duet element leaves the song with no singer, since no lyric page adds one.
            var song = KmlSerializer.Deserialize(
                "<karaoke id=\"empty\" d=\"5\"><duet/><pg id=\"credits_page\" t=\"1\" d=\"2\"><line>c</line></pg></karaoke>");

            Assert.Empty(song.Singers);
            Assert.Throws<ArgumentException>(() => new KmlPlayer(song, new KmlPlayerConfig()));
        }

        [Fact]
        public void GivesEachDuetSingerHisOwnLines()
        {
            var player = new KmlPlayer(KmlSerializer.Deserialize(ReadData("Duet.kml")), new KmlPlayerConfig());
            Assert.True(player.IsDuet);

            var frame = RenderAt(player, 5500);
            Assert.Equal(2, frame.Singers.Count);
            Assert.Equal("LA", frame.Singers[0].Lines[0].Text);
            Assert.Equal(1f, frame.Singers[0].Lines[0].Opacity.Value);
            Assert.False(frame.Singers[0].Lines[0].IsActive.Value);
            Assert.Equal("LO", frame.Singers[1].Lines[0].Text);
            Assert.True(frame.Singers[1].Lines[0].IsActive.Value);
            Assert.Equal(1f, frame.DuetOpacity.Value);
        }

        [Fact]
        public void PlaysAFirstSyllableAtOneSecond()
        {
            // The fade-in would start at -400 ms and last 0 ms; it gets 1 ms from 0 instead.
            var song = KmlSerializer.Deserialize(
                "<karaoke id=\"early\" d=\"5\"><pg id=\"lyrics_1\" t=\"1\" d=\"1\"><ln c=\"m\"><lyr t=\"1\" d=\"1\" s=\"go\" c=\"m\"/></ln></pg>" +
                "<pg id=\"credits_page\" t=\"3\" d=\"1\"><line>c</line></pg></karaoke>");

            var player = new KmlPlayer(song, new KmlPlayerConfig());

            var line = RenderAt(player, 500).Singers.Single().Lines[0];
            Assert.Equal("GO", line.Text);
            Assert.Equal(1f, line.Opacity.Value);
        }

        [Fact]
        public void ReadsCreditsWrittenAsCdata()
        {
            var song = KmlSerializer.Deserialize(
                "<karaoke id=\"cdata\" d=\"5\"><pg id=\"lyrics_1\" t=\"1\" d=\"1\"><ln c=\"m\"><lyr t=\"1\" d=\"1\" s=\"go\" c=\"m\"/></ln></pg>" +
                "<pg id=\"credits_page\" t=\"3\" d=\"1\"><line><![CDATA[Words & Music]]></line></pg></karaoke>");

            Assert.Equal("Words & Music", song.Credits.Lines.Single());
        }

        [Fact]
        public void InterpolatesAnEmptyIntervalToItsEnd()
        {
            // Two syllables starting on the same instant give the ball an interval of no length.
            Assert.Equal(1f, Linear.Instance.Compute(3000, 3000, 3000));
            Assert.Equal(1f, EaseInOutCubic.Instance.Compute(3000, 3000, 3000));
        }

        static Frame RenderAt(KmlPlayer player, int timeMs)
        {
            player.Seek(timeMs);
            return player.Render();
        }

        static string ReadData(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));
        }
    }
}
