/*
 * A singer's gender plus the part names that pick lines by colour; the serializer appends the
 * pages.
 */
using System;
using System.Collections.Generic;

namespace Kml.Serialization
{
    public class KmlSinger
    {
        public string Gender { get; set; }

        public bool IsFemale()
        {
            // Case-insensitive, so "Female" counts; null or empty does not.
            return !String.IsNullOrEmpty(Gender) && String.Equals(Gender, "female", StringComparison.OrdinalIgnoreCase);
        }

        public readonly List<KmlPage> Pages = new List<KmlPage>();
        public readonly List<string> Parts = new List<string>();
    }
}
