/*
 * A timed page of lyric lines; Time and Duration are settable so the serializer can recompute them
 * from the lines' syllables after parsing.
 */
using System.Collections.Generic;

namespace Kml.Serialization
{
    public class KmlPage
    {
        public int Duration { get; set; }

        public List<KmlLine> Lines = new List<KmlLine>();

        public int Time { get; set; }

        public KmlPage(int time, int duration)
        {
            Time = time;
            Duration = duration;
        }

        /// <summary>
        /// Builds a log summary: with three lines the text shows the first and last joined by " ...
        /// ", e.g. Time: 0, Duration: 5000, LineCount: 3, Text: 'A ... C'.
        /// </summary>
        public override string ToString()
        {
            string text = "";

            if (Lines.Count == 1)
            {
                text = Lines[0].ToString();
            }
            else if (Lines.Count > 1)
            {
                text = Lines[0] + " ... " + Lines[Lines.Count - 1];
            }

            return @"Time: " + Time
                + @", Duration: " + Duration
                + @", LineCount: " + Lines.Count
                + @", Text: '" + text + @"'";
        }
    }
}
