using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// Lays out a main container and a detail container side by side. While the detail container
    /// is Gone the main one takes the whole width; once a main width is set, the main container
    /// is CurrentWidth wide and the detail container takes the rest.
    /// </summary>
    public class SplitLayout : ViewGroup
    {
        /// <summary>
        /// Main width for SplitViewSizeOptions.FixWidth, in density-independent pixels.
        /// </summary>
        private const int FIXED_MAIN_WIDTH_DP = 300;

        private int currentWidth;
        private double mainRatio = SplitPageBaseBehaviour.SPLIT_RATIO;
        private SplitViewSizeOptions sizeOptions;

        public SplitLayout(Context context) : base(context)
        {
            MainContainerView = new FrameLayout(context);
            DetailContainerView = new FrameLayout(context) { Visibility = ViewStates.Gone };
            AddView(MainContainerView);
            AddView(DetailContainerView);
        }

        public ViewGroup MainContainerView { get; }

        public ViewGroup DetailContainerView { get; }

        /// <summary>
        /// True while ResizeWidthAnimation changes the main width. The detail container then
        /// keeps its final width and slides with the main container's edge, so its content is not
        /// laid out again on every frame.
        /// </summary>
        public bool Animating { get; set; }

        /// <summary>
        /// The main container width used by the next layout pass. Setting it shows the detail
        /// container, which takes the remaining width.
        /// </summary>
        public int CurrentWidth
        {
            get { return currentWidth; }
            set
            {
                currentWidth = value;
                DetailContainerView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// The main width the split aims at: 300 dp in pixels for FixWidth, or the ratio of the
        /// current width for Ratio (0.42 of 1000 px gives 420).
        /// </summary>
        public int WantedMainWidth
        {
            get
            {
                if (sizeOptions == SplitViewSizeOptions.Ratio)
                {
                    return (int)(Width * mainRatio);
                }

                return (int)AndroidUtils.ConvertDpToPixels(Resources, FIXED_MAIN_WIDTH_DP);
            }
        }

        public void SetLayoutOptions(SplitViewSizeOptions options, double mainViewRatio)
        {
            sizeOptions = options;
            mainRatio = mainViewRatio;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            SetMeasuredDimension(width, height);

            var mainWidth = GetMainWidth(width);
            MainContainerView.Measure(MeasureSpec.MakeMeasureSpec(mainWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            DetailContainerView.Measure(MeasureSpec.MakeMeasureSpec(GetDetailWidth(width, mainWidth), MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var width = r - l;
            var height = b - t;
            var mainWidth = GetMainWidth(width);

            MainContainerView.Layout(0, 0, mainWidth, height);
            DetailContainerView.Layout(mainWidth, 0, mainWidth + GetDetailWidth(width, mainWidth), height);
        }

        private int GetDetailWidth(int width, int mainWidth)
        {
            return Math.Max(0, Animating ? width - WantedMainWidth : width - mainWidth);
        }

        private int GetMainWidth(int width)
        {
            return DetailContainerView.Visibility == ViewStates.Gone ? width : Math.Min(currentWidth, width);
        }
    }
}
