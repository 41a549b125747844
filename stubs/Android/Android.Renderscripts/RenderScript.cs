// Stand-in for the Android platform (not Mono.Android): RenderScript in its plainest form (the blur copies its input).
using System;
using Android.Content;
using Android.Graphics;

namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object
    {
        public static RenderScript Create(Context context)
        {
            return new RenderScript();
        }
    }

    public enum AllocationUsage
    {
        Script = 1
    }

    public sealed class Element : Java.Lang.Object
    {
        public static Element U8_4(RenderScript rs)
        {
            return new Element();
        }
    }

    public sealed class Type : Java.Lang.Object
    {
        internal Type(int width, int height)
        {
            Width = width;
            Height = height;
        }

        internal int Width { get; }

        internal int Height { get; }
    }

    /// <summary>
    /// A buffer of pixels copied from and to bitmaps.
    /// </summary>
    public class Allocation : Java.Lang.Object
    {
        private Allocation(Type type)
        {
            Type = type;
            Pixels = new int[type.Width * type.Height];
        }

        public Type Type { get; }

        internal int[] Pixels { get; }

        public static Allocation CreateFromBitmap(RenderScript rs, Bitmap b, MipmapControl mips, AllocationUsage usage)
        {
            var allocation = new Allocation(new Type(b.Width, b.Height));
            b.GetPixels(allocation.Pixels, 0, b.Width, 0, 0, b.Width, b.Height);
            return allocation;
        }

        public static Allocation CreateTyped(RenderScript rs, Type type)
        {
            return new Allocation(type);
        }

        public void CopyTo(Bitmap b)
        {
            var canvas = new Canvas(b);
            canvas.DrawBitmap(Bitmap.CreateBitmap(Pixels, Type.Width, Type.Height, Bitmap.Config.Argb8888), 0, 0, null);
        }

        public enum MipmapControl
        {
            MipmapNone = 0,
            MipmapFull = 1
        }
    }

    /// <summary>
    /// Copies its input to the output without blurring.
    /// </summary>
    public sealed class ScriptIntrinsicBlur : Java.Lang.Object
    {
        private Allocation input;

        public static ScriptIntrinsicBlur Create(RenderScript rs, Element e)
        {
            return new ScriptIntrinsicBlur();
        }

        public void SetInput(Allocation ain)
        {
            input = ain;
        }

        /// <summary>
        /// The radius is ignored and never range-checked; Android blurs by it and rejects a radius
        /// that is not above 0 and at most 25.
        /// </summary>
        public void SetRadius(float radius)
        {
        }

        public void ForEach(Allocation aout)
        {
            // Copies the pixels unchanged, up to the length of the shorter buffer, where Android
            // writes a blurred image to the output.
            Array.Copy(input.Pixels, aout.Pixels, Math.Min(input.Pixels.Length, aout.Pixels.Length));
        }
    }
}
