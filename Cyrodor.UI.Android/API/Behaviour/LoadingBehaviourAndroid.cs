/*
 * Android side of the loading behaviour: CreateLoader finds or inflates a loader view inside the
 * parent view, OnStatusChanged shows or hides it, and SetBackgroundColor paints it from a static
 * table shared by all instances. CreateLoader must run before the other overrides, since they
 * dereference the loader field it sets.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour;

namespace Cyrodor.UI.Android.API.Behaviour
{
    public class LoadingBehaviourAndroid : LoadingBaseBehaviour
    {
        private ViewGroup LoaderContainer
        {
            get
            {
                return (ViewGroup)ParentView;
            }
        }

        /// <summary>
        /// Three slots indexed by the integer value of LoadingBackgroundColor;
        /// OverwriteDefaultBackgroundColor replaces one slot for every instance.
        /// </summary>
        private static readonly Color[] BACKGROUND_COLORS;

        private View loader;

        public int DefaultLoaderLayout { get; set; }

        public int LoaderContainerResID { get; set; }

        public int LoaderResID { get; set; }

        static LoadingBehaviourAndroid()
        {
            var semiBlack = global::Android.Graphics.Color.Black;
            // Alpha 153 of 255 gives black at about 60 percent opacity.
            semiBlack.A = 153;
            BACKGROUND_COLORS = new Color[3];
            OverwriteDefaultBackgroundColor(LoadingBackgroundColor.Transparent, global::Android.Graphics.Color.Transparent);
            OverwriteDefaultBackgroundColor(LoadingBackgroundColor.WhiteOpaque, global::Android.Graphics.Color.White);
            OverwriteDefaultBackgroundColor(LoadingBackgroundColor.BlackWithAlpha, semiBlack);
        }

        /// <summary>
        /// Overrides the default color for a background.
        /// </summary>
        /// <param name="backgroundColor">Background color to override.</param>
        /// <param name="color">Color to use.</param>
        public static void OverwriteDefaultBackgroundColor(LoadingBackgroundColor backgroundColor, Color color)
        {
            BACKGROUND_COLORS[(int)backgroundColor] = color;
        }

        /// <summary>
        /// Creates the correct UI for loader depending on configured values.
        /// </summary>
        protected override void CreateLoader()
        {
            loader = LoaderContainer.FindViewById<ViewGroup>(LoaderContainerResID);

            // Lookup order is the container ID as a ViewGroup, then the progress bar ID, then
            // inflating the default layout.
            if (loader == null)
            {
                loader = LoaderContainer.FindViewById<ProgressBar>(LoaderResID);
            }

            if (loader == null)
            {
                // Inflates DefaultLoaderLayout attached to the container, then searches again by
                // LoaderContainerResID, so that layout must contain a view with that ID for the
                // loader to be found.
                ActivityService.Service.Activity.LayoutInflater.Inflate(DefaultLoaderLayout, LoaderContainer, true);
                loader = LoaderContainer.FindViewById<ViewGroup>(LoaderContainerResID);
            }

            loader.Visibility = ViewStates.Visible;
        }

        protected override void OnStatusChanged(LoadingStatus? old, LoadingStatus? value)
        {
            // A null status counts as loading, so the loader stays visible; any other status sets
            // it to Gone.
            var visible = !value.HasValue || value.Value == LoadingStatus.Loading;
            loader.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void SetBackgroundColor()
        {
            loader.SetBackgroundColor(BACKGROUND_COLORS[(int)BackgroundColor]);
        }

        protected override void SetSpinnerColor()
        {
        }
    }
}
