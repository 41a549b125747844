using Android.Content.Res;
using Android.Util;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Android utils.
    /// </summary>
    public static class AndroidUtils
    {
        /// <summary>
        /// Converts density-independent pixels to device pixels.
        /// </summary>
        /// <returns>The pixels, e.g. 360 at a density of 3 gives 1080.</returns>
        /// <param name="resources">Resources.</param>
        /// <param name="dp">Density-independent pixels.</param>
        public static float ConvertDpToPixels(Resources resources, float dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, resources.DisplayMetrics);
        }

        /// <summary>
        /// Determines if the configuration is portrait.
        /// </summary>
        /// <returns><c>true</c> only for the portrait orientation; landscape, square and undefined
        /// give <c>false</c>.</returns>
        /// <param name="config">Config.</param>
        public static bool IsPortrait(Configuration config)
        {
            return config.Orientation == Orientation.Portrait;
        }
    }
}
