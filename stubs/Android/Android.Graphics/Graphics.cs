// Stand-in for the Android platform (not Mono.Android): bitmaps (size and pixels, PNG/JPEG size read from the header), canvas, paint, colours and geometry.
using System;
using System.IO;

namespace Android.Graphics
{
    /// <summary>
    /// A width/height/pixels holder. Decoded images keep their size and source name; their pixels
    /// start blank.
    /// </summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        private int[] pixels;

        private Bitmap(int width, int height, string sourceName, int[] pixels)
        {
            Width = width;
            Height = height;
            SourceName = sourceName;
            this.pixels = pixels;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The resource or file name the bitmap was decoded from (stand-in only, for printing).
        /// </summary>
        public string SourceName { get; }

        internal int[] Pixels
        {
            get { return pixels ?? (pixels = new int[Width * Height]); }
        }

        internal static Bitmap Decoded(int width, int height, string sourceName)
        {
            return new Bitmap(width, height, sourceName, null);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, null, null);
        }

        public static Bitmap CreateBitmap(Bitmap src)
        {
            return new Bitmap(src.Width, src.Height, src.SourceName, (int[])src.Pixels.Clone());
        }

        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            var copy = new int[width * height];
            Array.Copy(colors, copy, copy.Length);
            return new Bitmap(width, height, null, copy);
        }

        /// <summary>
        /// Nearest-neighbour scaling; the result keeps the source name.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (src.pixels == null)
                return new Bitmap(dstWidth, dstHeight, src.SourceName, null);
            // The filter argument is ignored here, so pixels are always picked by nearest
            // neighbour; Android blends neighbouring pixels when filter is true.
            var scaled = new int[dstWidth * dstHeight];
            for (var y = 0; y < dstHeight; y++)
            {
                for (var x = 0; x < dstWidth; x++)
                    scaled[y * dstWidth + x] = src.pixels[(y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth];
            }
            return new Bitmap(dstWidth, dstHeight, src.SourceName, scaled);
        }

        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            // No range check is made here, unlike Android, which throws IllegalArgumentException.
            // A rectangle past the right edge reads on into the next row, and one past the top or
            // bottom ends in an ArgumentException from Array.Copy.
            for (var row = 0; row < height; row++)
                Array.Copy(Pixels, (y + row) * Width + x, pixels, offset + row * stride, width);
        }

        /// <summary>
        /// The pixels are left to the garbage collector.
        /// </summary>
        public void Recycle()
        {
        }

        /// <summary>
        /// Writes a PNG header (signature and IHDR) that BitmapFactory reads back as this size;
        /// the pixels are not encoded.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored here: even Jpeg gets this PNG header, and no image
            // data or closing chunk follows it.
            var ihdr = new byte[17];
            "IHDR"u8.CopyTo(ihdr);
            for (var i = 0; i < 4; i++)
            {
                ihdr[4 + i] = (byte)(Width >> (24 - 8 * i));
                ihdr[8 + i] = (byte)(Height >> (24 - 8 * i));
            }
            ihdr[12] = 8;
            ihdr[13] = 6;
            var crc = Crc32(ihdr);
            stream.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13 });
            stream.Write(ihdr);
            stream.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return true;
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat();
            public static readonly CompressFormat Jpeg = new CompressFormat();

            private CompressFormat()
            {
            }
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();

            private Config()
            {
            }
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Null when the drawable is not a PNG or JPEG image, as Android returns for undecodable
        /// resources.
        /// </summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            var path = Content.Res.ResourceTable.GetFile("Drawable", id);
            using (var stream = File.OpenRead(path))
            {
                return Decode(stream, Path.GetFileNameWithoutExtension(path));
            }
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            return Decode(stream, null);
        }

        /// <summary>
        /// Reads the size from the PNG IHDR chunk or the JPEG SOF marker; null for anything else.
        /// </summary>
        internal static Bitmap Decode(Stream stream, string sourceName)
        {
            var reader = new BinaryReader(stream);
            var head = reader.ReadBytes(2);
            if (head.Length < 2)
                return null;
            if (head[0] == 0x89 && head[1] == 'P')
            {
                var header = reader.ReadBytes(22);
                if (header.Length < 22)
                    return null;
                return Bitmap.Decoded(BigEndian(header, 14, 4), BigEndian(header, 18, 4), sourceName);
            }
            if (head[0] == 0xFF && head[1] == 0xD8)
            {
                while (true)
                {
                    var marker = reader.ReadBytes(4);
                    if (marker.Length < 4 || marker[0] != 0xFF)
                        return null;
                    var length = BigEndian(marker, 2, 2);
                    var kind = marker[1];
                    if (kind >= 0xC0 && kind <= 0xCF && kind != 0xC4 && kind != 0xC8 && kind != 0xCC)
                    {
                        var frame = reader.ReadBytes(5);
                        return Bitmap.Decoded(BigEndian(frame, 3, 2), BigEndian(frame, 1, 2), sourceName);
                    }
                    reader.ReadBytes(length - 2);
                }
            }
            return null;
        }

        private static int BigEndian(byte[] bytes, int offset, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++)
                value = (value << 8) | bytes[offset + i];
            return value;
        }
    }

    /// <summary>
    /// Draws into its bitmap: bitmaps are copied pixel by pixel, text is not rendered.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        private readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public void DrawBitmap(Bitmap source, float left, float top, Paint paint)
        {
            // The paint is ignored here, and each source pixel replaces the target pixel, alpha
            // included; Android draws source-over, blending by alpha.
            for (var y = 0; y < source.Height; y++)
            {
                var targetY = y + (int)top;
                if (targetY < 0 || targetY >= bitmap.Height)
                    continue;
                for (var x = 0; x < source.Width; x++)
                {
                    var targetX = x + (int)left;
                    if (targetX >= 0 && targetX < bitmap.Width)
                        bitmap.Pixels[targetY * bitmap.Width + targetX] = source.Pixels[y * source.Width + x];
                }
            }
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; } = Align.Left;

        public Color Color { get; set; } = Color.Black;

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            // The filter is not stored here, so it never affects drawing; Android keeps it on the
            // paint and also returns it.
            return filter;
        }

        /// <summary>
        /// Font metrics of a Roboto-like face: the ascent above the baseline is negative.
        /// </summary>
        public float Ascent()
        {
            return -0.928f * TextSize;
        }

        public float Descent()
        {
            return 0.244f * TextSize;
        }

        public sealed class Align : Java.Lang.Object
        {
            public static readonly Align Left = new Align();
            public static readonly Align Center = new Align();
            public static readonly Align Right = new Align();

            private Align()
            {
            }
        }
    }

    public struct Color
    {
        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color Black
        {
            get { return new Color(0, 0, 0); }
        }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Transparent
        {
            get { return new Color(0, 0, 0, 0); }
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        internal int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }

    public sealed class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        internal string Path { get; }

        /// <summary>
        /// The font file must exist among the assets; its glyphs are never read.
        /// </summary>
        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
        {
            using (mgr.Open(path))
            {
            }
            return new Typeface(path);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// The resource or file name the drawable came from (stand-in only, for printing).
        /// </summary>
        public virtual string SourceName { get; internal set; }

        public virtual int IntrinsicWidth
        {
            get { return -1; }
        }

        public virtual int IntrinsicHeight
        {
            get { return -1; }
        }

        /// <summary>
        /// A BitmapDrawable for PNG or JPEG data, null otherwise.
        /// </summary>
        public static Drawable CreateFromStream(System.IO.Stream stream, string srcName)
        {
            var bitmap = BitmapFactory.Decode(stream, srcName);
            return bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
            SourceName = bitmap?.SourceName;
        }

        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth
        {
            get { return Bitmap == null ? -1 : Bitmap.Width; }
        }

        public override int IntrinsicHeight
        {
            get { return Bitmap == null ? -1 : Bitmap.Height; }
        }
    }

    /// <summary>
    /// A drawable defined in XML (shape, selector...): it has a name and no intrinsic size.
    /// </summary>
    internal sealed class XmlDrawable : Drawable
    {
        public XmlDrawable(string name)
        {
            SourceName = name;
        }
    }

    internal sealed class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
            SourceName = "#" + color.ToArgb().ToString("x8");
        }

        public Color Color { get; }
    }
}
