using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The purple cue bar that counts the singer in before a line: it lies under the line and
    /// grows from the line's first letter to the line's full width as the cue runs.
    /// </summary>
    public class KaraokeCueBarView : View
    {
        private const float BAR_HEIGHT_DP = 6f;

        private readonly int barHeight;

        public KaraokeCueBarView(Context context) : base(context)
        {
            barHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, BAR_HEIGHT_DP, context.Resources.DisplayMetrics);
            SetBackgroundColor(Color.Rgb(128, 0, 160));
            Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// positionRatio goes from 0 to 1 over the cue, so the bar reaches the end of the line
        /// when the line starts.
        /// </summary>
        public void DrawCueBar(float positionRatio, KaraokePlayerTextView line)
        {
            var firstLetter = line.GetFirstLetterPosition();
            var textWidth = line.Width - line.PaddingLeft - line.PaddingRight;

            // The bar is sized through its layout parameters, which the next layout pass applies.
            LayoutParameters.Width = (int)(textWidth * positionRatio);
            LayoutParameters.Height = barHeight;
            RequestLayout();

            // From the first letter, just under the line.
            SetX(firstLetter.X);
            SetY(firstLetter.Y - line.PaddingTop + line.Height);
            Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            Visibility = ViewStates.Invisible;
        }
    }
}
