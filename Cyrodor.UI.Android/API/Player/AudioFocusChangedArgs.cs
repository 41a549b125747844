using System;

namespace Cyrodor.UI.Android.API.Player
{
    /// <summary>
    /// Audio focus changed arguments.
    /// </summary>
    public class AudioFocusChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the focus.
        /// </summary>
        /// <value>The focus.</value>
        public AudioFocusType Focus
        {
            // Carries the new focus state to subscribers of the focus change.
            get;
            set;
        }
    }
}
