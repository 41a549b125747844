using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Kml.Renderer;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The lyric lines of one singer: four KaraokePlayerTextViews stacked in the given container,
    /// one per line slot of the KML frame, each centred on its own width.
    /// </summary>
    public class KaraokeSingerView
    {
        /// <summary>
        /// The player shows four lines per singer (the KML player's lines per singer).
        /// </summary>
        private const int NUMBER_OF_LINES = 4;

        private readonly List<KaraokePlayerTextView> textViews = new List<KaraokePlayerTextView>();

        public KaraokeSingerView(Context context, LinearLayout container)
        {
            container.Orientation = Orientation.Vertical;
            for (int i = 0; i < NUMBER_OF_LINES; i++)
            {
                var textView = new KaraokePlayerTextView(context);
                container.AddView(textView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                {
                    Gravity = GravityFlags.CenterHorizontal
                });
                textViews.Add(textView);
            }
        }

        /// <summary>
        /// Redraws the lines that changed since the last frame.
        /// </summary>
        public void RenderLines(SingerItem singer)
        {
            for (int i = 0; i < textViews.Count && i < singer.Lines.Count; i++)
            {
                var line = singer.Lines[i];
                if (line.IsDirty)
                {
                    textViews[i].RenderLine(line);
                }
            }
        }

        public KaraokePlayerTextView GetTextViewAt(int index)
        {
            return textViews[index];
        }
    }
}
