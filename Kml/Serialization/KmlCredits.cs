/*
 * Holds the parsed credits: a start time and duration in milliseconds, plus trimmed text lines
 * that the serializer appends after construction; AdjustStartTime replaces only the start.
 */
using System.Collections.Generic;

namespace Kml.Serialization
{
    public class KmlCredits
    {
        public int Duration { get; private set; }
        public List<string> Lines { get; private set; }
        public int StartTime { get; private set; }

        public KmlCredits(int startTime, int duration)
        {
            StartTime = startTime;
            Duration = duration;
            Lines = new List<string>();
        }

        public void AdjustStartTime(int startTime)
        {
            StartTime = startTime;
        }
    }
}
