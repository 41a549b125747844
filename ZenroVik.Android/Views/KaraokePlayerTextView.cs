using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kml.Renderer;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// One lyric line of the player. It shows the line's text at the line's opacity; the letters
    /// already sung are coloured, the others not. Text holds the whole line, ColoredLength the
    /// number of coloured letters at its start, and ContentDescription the coloured part.
    /// </summary>
    public class KaraokePlayerTextView : TextView
    {
        private const float TEXT_SIZE_SP = 32f;

        public KaraokePlayerTextView(Context context) : base(context)
        {
            SetTextSize(ComplexUnitType.Sp, TEXT_SIZE_SP);
            Alpha = 0f;
        }

        /// <summary>
        /// Number of letters, from the start of the line, that are fully coloured.
        /// </summary>
        public int ColoredLength { get; private set; }

        /// <summary>
        /// Shows the state of a KML line: its text, its opacity and how far it is sung. Letters
        /// are coloured in order, so the coloured ones are those with a full tint.
        /// </summary>
        public void RenderLine(LineItem line)
        {
            Text = line.Text;
            Alpha = line.Opacity.Value;
            ColoredLength = line.Letters.Count(letter => letter.Tint.Value >= 1f);
            ContentDescription = line.Text.Substring(0, ColoredLength);
        }

        /// <summary>
        /// Top left of the line's first letter, in the coordinates of the view that holds the
        /// lines' container. The view is as wide as its text, so the text starts at its padding.
        /// </summary>
        public PointF GetFirstLetterPosition()
        {
            float x = GetX() + PaddingLeft;
            float y = GetY() + PaddingTop;

            var container = Parent as View;
            if (container != null)
            {
                x += container.GetX();
                y += container.GetY();
            }
            return new PointF(x, y);
        }
    }
}
