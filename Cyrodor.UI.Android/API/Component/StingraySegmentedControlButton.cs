/*
 * A RadioButton drawn as a segment of a segmented control. OnDraw does not call the base drawing;
 * it sets a background colour from the checked and enabled state and paints the button's text
 * centred on the canvas.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

namespace Cyrodor.UI.Android.API.Component
{
    using global::Android.Graphics;

    public class StingraySegmentedControlButton : RadioButton
    {
        public StingraySegmentedControlButton(Context context) : base(context)
        {
        }

        public StingraySegmentedControlButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public StingraySegmentedControlButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public StingraySegmentedControlButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            var text = Text;
            var paint = new Paint
            {
                AntiAlias = true,
                TextSize = TextSize,
                TextAlign = Paint.Align.Center
            };

            // Checked segments get a blue background with white text, and unchecked ones get white
            // with grey text.
            if (Checked)
            {
                SetBackgroundColor(new Color(47, 167, 235));
                paint.Color = Color.White;
            }
            else
            {
                SetBackgroundColor(Color.White);
                paint.Color = new Color(100, 100, 100);
            }

            // A segment that is both disabled and checked turns light grey with grey text. A
            // disabled unchecked segment keeps the unchecked colours.
            if (!Enabled && Checked)
            {
                SetBackgroundColor(new Color(220, 220, 220));
                paint.Color = new Color(100, 100, 100);
            }

            var x = canvas.Width / 2;
            // Ascent is negative, so subtracting half of descent plus ascent moves the baseline
            // down and centres the glyphs. Height 100 with ascent -30 and descent 10 gives 50 + 10
            // = 60.
            var y = (int)(canvas.Height / 2 - (paint.Descent() + paint.Ascent()) / 2);

            canvas.DrawText(text, x, y, paint);
        }
    }
}
