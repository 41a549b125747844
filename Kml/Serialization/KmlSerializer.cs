/*
 * Turns KML karaoke XML text into a KmlSong. The static Deserialize builds a one-shot instance
 * that loads the text into the lightweight XDocument tree, checks that the root is named karaoke,
 * and reads its duration and id. It then dispatches each direct child by name: offsets, colour
 * definitions, singers from duet, and pages from pg. Lyric pages become KmlPage objects attached
 * to singers, split by line colour when there are several singers. A final pass recomputes each
 * page's timing from its syllables. Missing or malformed attributes are logged with a position
 * prefix and replaced by defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Kml.Utilities;

namespace Kml.Serialization
{
    public sealed class KmlSerializer
    {
        /// <summary>
        /// Each call parses with its own instance, so the doc field is never shared between calls.
        /// </summary>
        public static KmlSong Deserialize(string kmlData)
        {
            return new KmlSerializer(kmlData).Deserialize();
        }

        private KmlSerializer(string kmlData)
        {
            this.kmlData = kmlData;
        }

        /// <summary>
        /// Converts seconds to whole milliseconds, rounding to the nearest value with ties to even,
        /// as Math.Round does by default: 12.3456 becomes 12346.
        /// </summary>
        private static int ToMilliseconds(float value)
        {
            return (int)Math.Round(value * 1000);
        }

        /// <summary>
        /// Overwrites each page's time with its first syllable's time, and its duration with the
        /// end of its last syllable minus that start; e.g. first at 1000 and last at 4000 lasting
        /// 500 gives 3500. The indexing relies on every stored page having at least one line and
        /// every line at least one syllable, which ParseLine and ParseLyrics keep.
        /// </summary>
        private void AdjustTimings(KmlSong song)
        {
            // With no duet and no lyric page, Singers stays null, so there is nothing to adjust.
            if (null == song.Singers)
            {
                return;
            }

            foreach (var singer in song.Singers)
            {
                foreach (var page in singer.Pages)
                {
                    var firstLyric = page.Lines[0].Lyrics[0];
                    var lastLine = page.Lines[page.Lines.Count - 1];
                    var lastLyric = lastLine.Lyrics[lastLine.Lyrics.Count - 1];

                    page.Time = firstLyric.Time;
                    page.Duration = (lastLyric.Time + lastLyric.Duration) - firstLyric.Time;
                }
            }
        }

        private KmlSong Deserialize()
        {
            TextReader reader = new StringReader(kmlData);
            // Line info is kept so that log messages can carry a position.
            doc = XDocument.Load(reader, LoadOptions.SetLineInfo);

            XElement root = doc.Root;

            if (root == null)
            {
                throw new XmlException("The document is empty");
            }

            if (root.Name != @"karaoke")
            {
                throw new XmlException("The document type is not a valid KML file. The root node needs to be 'karaoke'");
            }

            // The song length comes from the root's d attribute in seconds; a missing attribute
            // gives 0.
            var duration = ToMilliseconds(GetAttributeAsNumber(root, @"d"));

            var song = new KmlSong
            {
                DurationMs = duration,
                Id = GetAttributeAsString(root, @"id")
            };

            // Only direct children are visited. Order matters: InitializeSinger creates a fresh
            // Singers list, so a duet element needs to come before the pg elements whose pages it
            // should receive.
            foreach (var element in new XElementIterator(root))
            {
                if (element.Name == @"coldstartoffset")
                {
                    InitializeOffsets(song, element);
                }
                else if (element.Name == @"define")
                {
                    InitializeColors(song, element);
                }
                else if (element.Name == @"duet")
                {
                    InitializeSinger(song, element);
                }
                else if (element.Name == @"pg")
                {
                    InitializePage(song, element);
                }
                else
                {
                    KmlLogger.WriteLine("The XML node '" + element.Name + "' is not supported.");
                }
            }

            // Runs after every page exists, because the t and d attributes read for each page are
            // replaced by syllable-derived timing.
            AdjustTimings(song);

            // Releases the tree; GetLocation needs doc and cannot run after this.
            doc = null;
            return song;
        }

        /// <summary>
        /// Returns a new page with the same timing, holding only lines whose colour is one of the
        /// singer's parts; these are the same line objects as in the source page.
        /// </summary>
        private KmlPage Filter(KmlPage kmlPage, KmlSinger singer)
        {
            KmlPage filteredPage = new KmlPage(kmlPage.Time, kmlPage.Duration);

            foreach (KmlLine line in kmlPage.Lines)
            {
                if (singer.Parts.Contains(line.Color))
                {
                    filteredPage.Lines.Add(line);
                }
            }
            return filteredPage;
        }

        private float GetAttributeAsNumber(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);

            if (null != attribute)
            {
                float number;

                // NumberStyles.Any with the invariant culture allows thousands separators and
                // exponents, so "1,5" reads as 15, not 1.5.
                if (float.TryParse(attribute.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }

                // Unparseable values and missing attributes both fall back to 0 after logging.
                KmlLogger.WriteLine(GetLocation() + "The attribute '" + name + "' for the element '" + element.Name + "' is not a valid number (" + attribute.Value + "). Using 0.0 as default.");

                return 0;
            }

            KmlLogger.WriteLine(GetLocation() + "Could not find the attribute '" + name + "' for the element '" + element.Name + "'. Using 0.0 as default.");

            return 0;
        }

        private string GetAttributeAsString(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);

            if (null != attribute)
            {
                return attribute.Value;
            }

            // A missing attribute yields an empty string after logging, never null.
            KmlLogger.WriteLine(GetLocation() + "Could not find the attribute '" + name + "' for the element '" + element.Name + "'. Using empty string as default.");

            return string.Empty;
        }

        /// <summary>
        /// Builds a "(line, position) " prefix from the document root's line info, or an empty
        /// string when none was recorded.
        /// </summary>
        private string GetLocation()
        {
            IXmlLineInfo lineInfo = doc.Root;

            if (null != lineInfo && lineInfo.HasLineInfo())
            {
                return @"(" + lineInfo.LineNumber + ", " + lineInfo.LinePosition + @") ";
            }

            return string.Empty;
        }

        /// <summary>
        /// Each define element starts a new Colors dictionary, so only the last one survives.
        /// Colour ids must be unique, since Dictionary.Add throws on a duplicate. The r, g and b
        /// values must be integer strings, since KmlColor parses them with int.Parse; a missing
        /// channel gives an empty string and so a FormatException.
        /// </summary>
        private void InitializeColors(KmlSong song, XElement node)
        {
            song.Colors = new Dictionary<string, KmlColor>();

            foreach (XElement element in new XElementIterator(node, @"color"))
            {
                song.Colors.Add(
                    GetAttributeAsString(element, @"id"),
                    new KmlColor(
                        GetAttributeAsString(element, @"r"),
                        GetAttributeAsString(element, @"g"),
                        GetAttributeAsString(element, @"b")));
            }
        }

        /// <summary>
        /// Reads the D, C and B attributes, given in seconds, into millisecond offsets; a missing
        /// one becomes 0.
        /// </summary>
        private void InitializeOffsets(KmlSong song, XElement element)
        {
            song.DMixOffset = ToMilliseconds(GetAttributeAsNumber(element, "D"));
            song.CMixOffset = ToMilliseconds(GetAttributeAsNumber(element, "C"));
            song.BMixOffset = ToMilliseconds(GetAttributeAsNumber(element, "B"));
        }

        /// <summary>
        /// Ids starting with lyrics are lyric pages and credits_page is the credits page; any other
        /// id, including a missing one, is ignored with no further log.
        /// </summary>
        private void InitializePage(KmlSong song, XElement page)
        {
            string pageType = GetAttributeAsString(page, @"id");

            if (pageType.StartsWith(@"lyrics"))
            {
                ParseLyrics(song, page);
            }
            else if (pageType == @"credits_page")
            {
                ParseCreditsPage(song, page);
            }
        }

        /// <summary>
        /// Every child of the duet element becomes a singer whatever its name, and each child of
        /// that becomes one part name taken from its trimmed text. Filter later matches these names
        /// against line colours. A second duet element replaces the earlier list.
        /// </summary>
        private void InitializeSinger(KmlSong song, XElement duet)
        {
            song.Singers = new List<KmlSinger>();

            foreach (XElement singerElement in new XElementIterator(duet))
            {
                KmlSinger singer = new KmlSinger
                {
                    Gender = GetAttributeAsString(singerElement, @"gender")
                };

                foreach (XElement partElement in new XElementIterator(singerElement))
                {
                    singer.Parts.Add(partElement.Value.Trim());
                }

                song.Singers.Add(singer);
            }
        }
        private void ParseCreditsPage(KmlSong song, XElement page)
        {
            // A later credits page replaces an earlier one; each child element adds one trimmed
            // text line.
            song.Credits = new KmlCredits(
                ToMilliseconds(GetAttributeAsNumber(page, @"t")),
                ToMilliseconds(GetAttributeAsNumber(page, @"d")));

            foreach (XElement line in new XElementIterator(page))
            {
                song.Credits.Lines.Add(line.Value.Trim());
            }
        }

        private void ParseLine(XElement line, KmlPage kmlPage)
        {
            // Lines without a c attribute are skipped, since their colour decides which singer
            // gets them.
            if (!line.HasAttribute(@"c"))
            {
                return;
            }

            KmlLine target = new KmlLine
            {
                Color = GetAttributeAsString(line, @"c")
            };

            // Only lyr children become syllables; their times and durations are seconds converted
            // to milliseconds.
            foreach (XElement syllable in new XElementIterator(line, @"lyr"))
            {
                int time = ToMilliseconds(GetAttributeAsNumber(syllable, @"t"));
                int duration = ToMilliseconds(GetAttributeAsNumber(syllable, @"d"));
                string text = GetAttributeAsString(syllable, @"s");
                string color = GetAttributeAsString(syllable, @"c");

                target.Lyrics.Add(new KmlLyric(time, duration, text, color));
            }

            // Lines with no syllables are dropped, which keeps the non-empty rule that
            // AdjustTimings relies on.
            if (0 == target.Lyrics.Count)
            {
                return;
            }

            // Strips trailing spaces from the last syllable only; earlier syllables keep theirs.
            target.TrimSpaceAtEnd();

            kmlPage.Lines.Add(target);
        }

        private void ParseLyrics(KmlSong song, XElement page)
        {
            if (null == song.Singers || 0 == song.Singers.Count /* dynamically add fake singer */)
            {
                // A single male placeholder then receives the pages, so the single-singer branch
                // below applies.
                song.Singers = new List<KmlSinger>(1) { new KmlSinger {Gender = "male"} };
            }

            // Page t and d are read here, but AdjustTimings later replaces them.
            KmlPage kmlPage = new KmlPage(
                ToMilliseconds(GetAttributeAsNumber(page, "t")),
                ToMilliseconds(GetAttributeAsNumber(page, "d")));

            foreach (XElement line in new XElementIterator(page, @"ln"))
            {
                ParseLine(line, kmlPage);
            }

            // With several singers each gets its own filtered page. A line can land on more than
            // one singer when its colour appears in several part lists, or on none when it matches
            // no part. A page is attached only if it has lines.
            if (song.Singers.Count > 1)
            {
                foreach (KmlSinger singer in song.Singers)
                {
					KmlPage filteredPage = Filter(kmlPage, singer);
                    if (0 < filteredPage.Lines.Count)
                    {
                        singer.Pages.Add(filteredPage);
                    }
                }
            }
            else if (0 < kmlPage.Lines.Count)
            {
                // A single singer takes the whole page, provided it has at least one line.
                song.Singers[0].Pages.Add(kmlPage);
            }
        }
        /// <summary>
        /// Raw KML text handed to the static entry point.
        /// </summary>
        private readonly string kmlData;
        /// <summary>
        /// Parsed tree, set only while Deserialize runs; GetLocation reads it.
        /// </summary>
        private XDocument doc;
    }
}
