/*
 * A lyric line made of timed syllables, with helpers that derive its span from its first and last
 * syllable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kml.Serialization
{
    public class KmlLine
    {
        public string Color { get; set; }

        public List<KmlLyric> Lyrics = new List<KmlLyric>();

        /// <summary>
        /// Example: first syllable at 1000, last at 3000 lasting 400 gives (3000 + 400) - 1000 =
        /// 2400; a line with no syllables gives 0.
        /// </summary>
        public int GetDuration()
        {
            if (0 < Lyrics.Count)
            {
                var startTime = GetStartTime();
                var lastLyric = Lyrics[Lyrics.Count - 1];
                return (lastLyric.Time + lastLyric.Duration) - startTime;
            }

            return 0;
        }

        public int GetStartTime()
        {
            return 0 < Lyrics.Count ? Lyrics[0].Time : 0;
        }

        public void TrimSpaceAtEnd()
        {
            if (0 < Lyrics.Count)
            {
                Lyrics[Lyrics.Count - 1].TrimSpaceAtEnd();
            }
        }

        public override string ToString()
        {
            // Joins the syllable texts with one space after each, then trims the end, so "HEL" and
            // "LO" give "HEL LO".
            return Lyrics.Aggregate("", (current, lyric) => current + lyric + " ").TrimEnd();
        }
    }
}
