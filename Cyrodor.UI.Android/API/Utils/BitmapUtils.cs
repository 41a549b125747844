/*
 * Bitmap helpers that tint a bitmap through a ColorFilter, blur it either with RenderScript's
 * intrinsic blur or in plain C# over a pixel array, and decode a resource scaled to a given width.
 * The methods share no state.
 */
using System;

using Android.Graphics;
using Android.Renderscripts;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Bitmap utils.
    /// </summary>
    public static class BitmapUtils
    {
        /// <summary>
        /// Applies a color filter to a copy of the bitmap.
        /// </summary>
        /// <returns>The color-changed bitmap</returns>
        /// <param name="src">The source bitmap</param>
        /// <param name="colorFilter">Color filter criteria.</param>
        public static Bitmap ApplyColorFilter(Bitmap src, ColorFilter colorFilter)
        {
            // The target is always ARGB_8888 at the source size, whatever the source config; the
            // caller owns the returned bitmap.
            var bitmap = Bitmap.CreateBitmap(src.Width, src.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            var paint = new Paint();
            paint.SetColorFilter(colorFilter);
            // Drawing at (0,0) through the filtered paint writes every source pixel, filtered,
            // into the new bitmap.
            canvas.DrawBitmap(src, 0, 0, paint);

            paint.Dispose();
            canvas.Dispose();

            return bitmap;
        }

        /// <summary>
        /// This method blurs the specified image using a RenderScript.
        /// </summary>
        /// <param name="renderScript"> The RenderScript used for the manipulation.</param>
        /// <param name="original">The original image to be blurred.</param>
        /// <param name="radius">The radius of the blur; radius is clamped in the range of [1..25].</param>
        /// <returns>The resulted image scaled.</returns>
        public static Bitmap Blur(RenderScript renderScript, Bitmap original, int radius)
        {
            // Zero and negative radii are rejected before anything is allocated.
            if (radius <= 0)
            {
                throw new ArgumentOutOfRangeException("radius", "Radius must be greater than 1");
            }

            Bitmap resultBitmap = Bitmap.CreateBitmap(original);

            // The input allocation wraps the original's pixels; the output reuses its type, so
            // both have the same size and element layout.
            Allocation input = Allocation.CreateFromBitmap(renderScript, original, Allocation.MipmapControl.MipmapFull, AllocationUsage.Script);
            Allocation output = Allocation.CreateTyped(renderScript, input.Type);

            // U8_4 gives the blur four unsigned 8-bit channels per pixel.
            ScriptIntrinsicBlur scriptIntrinsic = ScriptIntrinsicBlur.Create(renderScript, Element.U8_4(renderScript));

            scriptIntrinsic.SetInput(input);
            scriptIntrinsic.SetRadius(radius);
            // ForEach runs the blur into every output cell, reading from the input set above, so
            // input and radius must be set first.
            scriptIntrinsic.ForEach(output);

            output.CopyTo(resultBitmap);

            scriptIntrinsic.Dispose();
            output.Dispose();
            input.Dispose();

            return resultBitmap;
        }

        /// <summary>
        /// This method blurs the specified image 
        /// without using a rendering script, 
        /// with a cheap stack blur algorithm.
        /// </summary>
        /// <param name="original">Original.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="outputConfig">Output config.</param>
        public static Bitmap Blur(Bitmap original, int radius, Bitmap.Config outputConfig)
        {
            if (radius <= 0)
            {
                throw new ArgumentOutOfRangeException("radius", "Radius must be greater than 1");
            }

            var width = original.Width;
            var height = original.Height;

            int wm = width - 1;
            int hm = height - 1;
            int wh = width * height;
            // div is the window width in pixels: radius 3 gives 7.
            int div = radius + radius + 1;

            int[] r = new int[wh];
            int[] g = new int[wh];
            int[] b = new int[wh];
            int rsum, gsum, bsum, x, y, i, p, yi, yw;
            int[] vmin = new int[Math.Max(width, height)];
            int[] vmax = new int[Math.Max(width, height)];

            // Lookup table from a channel sum to its average: the largest sum is 255 * div, below
            // 256 * div, so every sum indexes it; with div 7, divide[700] is 100.
            int[] divide = new int[256 * div];
            for (i = 0; i < 256 * div; i++)
            {
                divide[i] = (i / (div));
            }

            int[] pix = new int[wh];
            original.GetPixels(pix, 0, width, 0, 0, width, height);

            yw = yi = 0;

            for (y = 0; y < height; y++)
            {
                rsum = gsum = bsum = 0;
                // Seeds the running sums with the window centred on column 0; indices left of 0 or
                // right of wm are clamped, so edge pixels count more than once.
                for (i = -radius; i <= radius; i++)
                {
                    p = pix[yi + (Math.Min(wm, Math.Max(i, 0)))];
                    rsum += (p & 0xff0000) >> 16;
                    gsum += (p & 0x00ff00) >> 8;
                    bsum += p & 0x0000ff;

                }
                for (x = 0; x < width; x++)
                {

                    r[yi] = divide[rsum];
                    g[yi] = divide[gsum];
                    b[yi] = divide[bsum];

                    // vmin holds the column entering the window and vmax the column leaving it;
                    // both depend only on x, so they are filled on the first row and reused.
                    if (y == 0)
                    {
                        vmin[x] = Math.Min(x + radius + 1, wm);
                        vmax[x] = Math.Max(x - radius, 0);

                    }
                    p = pix[yw + vmin[x]];
                    int p2 = pix[yw + vmax[x]];

                    // Slides the window one step right by adding the entering pixel and
                    // subtracting the leaving one, keeping each sum at div samples.
                    rsum += ((p & 0xff0000) - (p2 & 0xff0000)) >> 16;
                    gsum += ((p & 0x00ff00) - (p2 & 0x00ff00)) >> 8;
                    bsum += (p & 0x0000ff) - (p2 & 0x0000ff);
                    yi++;
                }
                yw += width;
            }

            for (x = 0; x < width; x++)
            {
                bsum = gsum = rsum = 0;
                // The vertical pass runs over the per-channel horizontal averages; yp2 walks row
                // offsets from -radius rows, clamped to row 0 at the top.
                int yp2 = (-radius) * width;
                for (i = -radius; i <= radius; i++)
                {
                    yi = Math.Max(0, yp2) + x;

                    rsum += r[yi];
                    gsum += g[yi];
                    bsum += b[yi];
                    yp2 += width;
                }
                yi = x;
                for (y = 0; y < height; y++)
                {
                    // Alpha is forced opaque; each colour channel is the vertical average of the
                    // horizontal averages, which gives a box blur.
                    pix[yi] = unchecked((int)0xff000000) | (divide[rsum] << 16) | (divide[gsum] << 8) | divide[bsum];

                    if (x == 0)
                    {
                        // These entries overwrite the horizontal column indices, which are no
                        // longer needed, with row offsets already multiplied by width.
                        vmin[y] = Math.Min(y + radius + 1, hm) * width;
                        vmax[y] = Math.Max(y - radius, 0) * width;

                    }
                    p = x + vmin[y];

                    rsum += r[p] - r[x + vmax[y]];
                    gsum += g[p] - g[x + vmax[y]];
                    bsum += b[p] - b[x + vmax[y]];

                    yi += width;
                }
            }

            // The pixel array is reused as output, so the original bitmap is only read.
            return Bitmap.CreateBitmap(pix, width, height, outputConfig);
        }

        /// <summary>
        /// Sets the scaled bitmap from resources.
        /// </summary>
        /// <param name="resources">Resources.</param>
        /// <param name="target">Target.</param>
        /// <param name="requiredSize">Required size.</param>
        /// <param name="resId">Res identifier.</param>
        public static void SetScaledBitmapFromResources(Resources resources, ImageView target, int requiredSize, int resId)
        {
            var originalBitmap = BitmapFactory.DecodeResource(resources, resId);
            // Keeps the aspect ratio at the requested width: a 200x100 resource with requiredSize
            // 50 becomes 50x25; integer division truncates.
            int targetHeight = (requiredSize * originalBitmap.Height) / originalBitmap.Width;
            var scaled = Bitmap.CreateScaledBitmap(originalBitmap, requiredSize, targetHeight, true);
            BitmapDrawable drawable = new BitmapDrawable(resources, scaled);
            target.SetImageDrawable(drawable);

            // CreateScaledBitmap can return the source itself, so the original is recycled only
            // when a distinct scaled bitmap is shown.
            if (scaled != originalBitmap)
            {
                originalBitmap.Recycle();
            }
        }
    }
}
