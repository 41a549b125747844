/*
 * One timed syllable in milliseconds; its text is upper-cased with the current culture on
 * construction, and TrimSpaceAtEnd later strips trailing spaces only, not other whitespace.
 */
namespace Kml.Serialization
{
    public class KmlLyric
    {
        public string Color { get; private set; }
        public int Duration { get; private set; }
        public string Text { get; private set; }
        public int Time { get; private set; }

        public KmlLyric(int time, int duration, string text, string color)
        {
            Time = time;
            Duration = duration;
            Text = text.ToUpper();
            Color = color;
        }

        public void TrimSpaceAtEnd()
        {
            Text = Text.TrimEnd(' ');
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
