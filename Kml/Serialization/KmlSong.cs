/*
 * The deserialized song: offsets and duration in milliseconds, id, colours, credits and singers.
 * Colors, Credits and Singers stay null until their elements are met.
 */
using System.Collections.Generic;
using Kml.Utilities;

namespace Kml.Serialization
{
    public class KmlSong
    {
        public int BMixOffset { get; set; }
        public int CMixOffset { get; set; }
        public Dictionary<string, KmlColor> Colors { get; set; }
        public KmlCredits Credits { get; set; }
        public int DMixOffset { get; set; }
        public int DurationMs { get; set; }
        public string Id { get; set; }
        public List<KmlSinger> Singers { get; set; }

        public override string ToString()
        {
            return "id: " + Id + ", duration: " + DurationMs;
        }
    }
}
