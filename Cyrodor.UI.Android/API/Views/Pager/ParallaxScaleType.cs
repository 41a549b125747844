namespace Cyrodor.UI.Android.API.Views.Pager
{
    /// <summary>
    /// Type of scale behavior for parallax effects.
    /// </summary>
    public enum ParallaxScaleType
    {
        /// <summary>
        /// Image height will fit with <see cref="CyrodorParallaxImageView"/> height and will be translated along horizontal axis.
        /// </summary>
        FitWidth,

        /// <summary>
        /// Image width will fit with <see cref="CyrodorParallaxImageView"/> width and will be translated along vertical axis.
        /// </summary>
        FitHeight
    }
}
