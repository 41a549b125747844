// Stand-in for the songs web service: reads its catalogue file and computes from it the bundle
// answer (the rs/bld/c/s document that ZenroVik.Network.DataSources.ResultDs reads) and every
// song file it lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SongsServer
{
    internal sealed class Catalogue
    {
        /// <summary>
        /// Image data the service knows, by the name a client asks for in dataoptions, with the
        /// size of the blank image served for it.
        /// </summary>
        private static readonly Dictionary<string, int[]> Images = new Dictionary<string, int[]>
        {
            { "SONG_BG_16_10_JPG", new[] { 160, 100 } },
            { "SONG_ICON_PNG_771_483", new[] { 771, 483 } }
        };

        /// <summary>
        /// Links every song carries, whatever the client asks for.
        /// </summary>
        private static readonly string[] Links = { "aMix", "cMix", "kml", "lyrics" };

        private readonly XElement root;

        private Catalogue(XElement root)
        {
            this.root = root;
        }

        /// <summary>
        /// Read again on every request, so a test may change the file between two calls.
        /// </summary>
        public static Catalogue Load(string path)
        {
            return new Catalogue(XElement.Load(path));
        }

        public static string ContentType(string name)
        {
            switch (name)
            {
                case "aMix":
                case "cMix":
                    return "audio/wav";
                case "kml":
                    return "application/xml";
                case "lyrics":
                    return "text/plain; charset=utf-8";
                default:
                    return "image/png";
            }
        }

        /// <summary>
        /// The bundle answer; only the image data named in dataOptions is listed, and file URLs
        /// start with fileBaseUrl.
        /// </summary>
        public XElement Bundle(string sku, string fileBaseUrl, IEnumerable<string> dataOptions)
        {
            string[] data = dataOptions.Where(Images.ContainsKey).ToArray();
            return new XElement("rs",
                new XElement("bld",
                    new XAttribute("sku", sku),
                    new XAttribute("country", (string)root.Attribute("country")),
                    new XAttribute("nabi", (string)root.Attribute("version")),
                    root.Elements("category").Select(category => new XElement("c",
                        new XAttribute("id", (string)category.Attribute("id")),
                        new XAttribute("name", (string)category.Attribute("name")),
                        new XAttribute("so", (int)category.Attribute("weight")),
                        category.Elements("song").Select(song => new XElement("s",
                            new XAttribute("id", (string)song.Attribute("id")),
                            new XAttribute("t", (string)song.Attribute("title")),
                            new XAttribute("l", (int)song.Attribute("duration")),
                            new XAttribute("sk", (string)song.Attribute("key")),
                            new XAttribute("unlock", (string)song.Attribute("unlock")),
                            new XAttribute("so", (int)song.Attribute("weight")),
                            new XAttribute("dr", (int)song.Attribute("year")),
                            new XElement("as", song.Elements("artist").Select(artist => new XElement("a",
                                new XAttribute("id", (string)artist.Attribute("id")),
                                new XAttribute("fulln", (string)artist.Attribute("name")),
                                new XAttribute("role", (string)artist.Attribute("role"))))),
                            new XElement("sm",
                                new XElement("sds", data.Select(name => FileEntry("sd", song, name, fileBaseUrl))),
                                new XElement("sls", Links.Select(name => FileEntry("sl", song, name, fileBaseUrl))))))))));
        }

        /// <summary>
        /// A song's file by link or data name, or null when the catalogue has no such song or file.
        /// </summary>
        public byte[] File(string songId, string name)
        {
            XElement song = root.Elements("category").Elements("song").FirstOrDefault(s => (string)s.Attribute("id") == songId);
            if (song == null || !(Links.Contains(name) || Images.ContainsKey(name)))
            {
                return null;
            }
            return MakeFile(song, name);
        }

        private static XElement FileEntry(string tag, XElement song, string name, string fileBaseUrl)
        {
            string updated = (string)song.Attribute("updated");
            // The client reads d only in this exact form; anything else would silently become
            // DateTime.MinValue there, so a bad catalogue date fails here instead.
            DateTime.ParseExact(updated, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            return new XElement(tag,
                new XAttribute("name", name),
                new XAttribute("d", updated),
                new XAttribute("cl", MakeFile(song, name).Length.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("url", fileBaseUrl + "/bundle/song.file/" + Uri.EscapeDataString((string)song.Attribute("id")) + "/" + name));
        }

        private static byte[] MakeFile(XElement song, string name)
        {
            switch (name)
            {
                case "aMix":
                case "cMix":
                    return SilentWav((int)song.Attribute("duration"));
                case "kml":
                    return Kml(song);
                case "lyrics":
                    return Encoding.UTF8.GetBytes(string.Join("\n", LyricLines(song)) + "\n");
                default:
                    return BlankPng(Images[name][0], Images[name][1]);
            }
        }

        private static string[] LyricLines(XElement song)
        {
            string[] lines = ((string)song.Element("lyrics") ?? "").Split('\n')
                .Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
            return lines.Length > 0 ? lines : new[] { (string)song.Attribute("title") };
        }

        /// <summary>
        /// 8-bit mono PCM at 100 Hz, all at the midpoint (silence), as long as the song.
        /// </summary>
        private static byte[] SilentWav(int durationSeconds)
        {
            const int sampleRate = 100;
            int dataSize = durationSeconds * sampleRate;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);          // PCM
            writer.Write((short)1);          // mono
            writer.Write(sampleRate);
            writer.Write(sampleRate);        // bytes per second
            writer.Write((short)1);          // block align
            writer.Write((short)8);          // bits per sample
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            writer.Write(Enumerable.Repeat((byte)0x80, dataSize).ToArray());
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// One lyric page per lyric line, spread evenly from 2 s to 4 s before the end, a word per
        /// syllable, then a credits page with the title and the artists.
        /// </summary>
        private static byte[] Kml(XElement song)
        {
            int duration = (int)song.Attribute("duration");
            string[] lines = LyricLines(song);
            double start = Math.Min(2.0, duration / 4.0);
            double end = Math.Max(start + 1.0, duration - 4.0);
            double lineLength = (end - start) / lines.Length;

            var karaoke = new XElement("karaoke",
                new XAttribute("id", (string)song.Attribute("id")),
                new XAttribute("d", duration),
                new XElement("define", new XElement("color",
                    new XAttribute("id", "m"), new XAttribute("r", 0), new XAttribute("g", 0), new XAttribute("b", 255))));
            for (int i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                double lineStart = start + i * lineLength;
                double wordLength = lineLength * 0.9 / words.Length;
                karaoke.Add(new XElement("pg",
                    new XAttribute("id", "lyrics_" + (i + 1)),
                    new XAttribute("t", Seconds(lineStart)),
                    new XAttribute("d", Seconds(wordLength * words.Length)),
                    new XElement("ln", new XAttribute("c", "m"), words.Select((word, w) => new XElement("lyr",
                        new XAttribute("t", Seconds(lineStart + w * wordLength)),
                        new XAttribute("d", Seconds(wordLength)),
                        new XAttribute("s", word + " "),
                        new XAttribute("c", "m"))))));
            }
            karaoke.Add(new XElement("pg",
                new XAttribute("id", "credits_page"),
                new XAttribute("t", Seconds(end)),
                new XAttribute("d", Seconds(Math.Max(1.0, duration - end))),
                new XElement("line", (string)song.Attribute("title")),
                song.Elements("artist").Select(artist => new XElement("line", (string)artist.Attribute("name")))));
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + karaoke + "\n");
        }

        private static string Seconds(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A white 8-bit greyscale PNG of the given size.
        /// </summary>
        private static byte[] BlankPng(int width, int height)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = Enumerable.Repeat((byte)0xFF, width + 1).ToArray();
                row[0] = 0;                  // filter: none
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }

            var header = new MemoryStream();
            WriteBigEndian(header, width);
            WriteBigEndian(header, height);
            header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);   // 8 bits, greyscale, deflate, no interlace

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            WriteBigEndian(png, data.Length);
            png.Write(typeAndData, 0, typeAndData.Length);
            WriteBigEndian(png, (int)Crc32(typeAndData));
        }

        private static void WriteBigEndian(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
