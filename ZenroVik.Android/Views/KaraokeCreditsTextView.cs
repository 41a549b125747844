using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The song's credits, one line each, shown at the end of the song and faded by the credits'
    /// opacity.
    /// </summary>
    public class KaraokeCreditsTextView : TextView
    {
        public KaraokeCreditsTextView(Context context, List<string> lines, bool centered) : base(context)
        {
            Text = string.Join("\n", lines);
            if (centered)
            {
                Gravity = GravityFlags.Center;
            }
            // Hidden until the player reaches the credits.
            Hide();
        }

        public void DrawCredits(float opacity)
        {
            Alpha = opacity;
            Visibility = ViewStates.Visible;
        }

        public void Hide()
        {
            Visibility = ViewStates.Invisible;
        }
    }
}
