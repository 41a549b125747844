using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The break indicator shown while the singer waits for the next line: a row of dots that
    /// light up one after another as the break runs ("●" lit, "○" not yet), drawn at the height
    /// of the top line's first letter and faded by the break's opacity.
    /// </summary>
    public class KaraokeBreakView : TextView
    {
        private const int NUMBER_OF_DOTS = 3;
        private const float TEXT_SIZE_SP = 32f;

        public KaraokeBreakView(Context context) : base(context)
        {
            SetTextSize(ComplexUnitType.Sp, TEXT_SIZE_SP);
            // Hidden until the first break.
            DrawBreak(0f, 0f, 0f);
        }

        /// <summary>
        /// completion goes from 0 to 1 over the break; all the dots are lit at 1. A break of zero
        /// opacity is not shown.
        /// </summary>
        public void DrawBreak(float completion, float opacity, float y)
        {
            int litDots = (int)(completion * NUMBER_OF_DOTS);
            Text = new string('●', litDots) + new string('○', NUMBER_OF_DOTS - litDots);
            Alpha = opacity;
            Visibility = opacity > 0f ? ViewStates.Visible : ViewStates.Invisible;
            SetY(y);
        }
    }
}
