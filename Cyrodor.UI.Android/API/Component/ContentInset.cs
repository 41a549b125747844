namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// Wrapper of Android.Support.V7.Widget.Toolbar.ContentInsetsDispatchedEventArgs
    /// </summary>
    public struct ContentInset
    {
        /// <summary>
        /// Bottom inset in pixel.
        /// </summary>
        public int BottomInset;

        /// <summary>
        /// Left inset in pixel.
        /// </summary>
        public int LeftInset;

        /// <summary>
        /// Right inset in pixel.
        /// </summary>
        public int RightInset;

        /// <summary>
        /// Top inset in pixel.
        /// </summary>
        public int TopInset;
    }
}
