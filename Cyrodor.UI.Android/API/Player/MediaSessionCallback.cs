using System;

using Android.Content;

using Android.Support.V4.Media.Session;

namespace Cyrodor.UI.Android.API.Player
{
    /// <summary>
    /// Override onMediaButtonEvent.Http://developer.android.com/reference/android/support/v4/media/session/MediaSessionCompat.Callback.html#onMediaButtonEvent(android.content.Intent)
    /// </summary>
    public abstract class MediaSessionCallback : MediaSessionCompat.Callback
    {
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public Context Context
        {
            // Must be set before the session delivers button events. It is used to send the
            // command broadcast.
            get;
            set;
        }

        /// <summary>
        /// Raises the media button event event.
        /// </summary>
        /// <returns><c>true</c>, if media button event was handled, <c>false</c> otherwise.</returns>
        /// <param name="mediaButtonEvent">Media button event.</param>
        public override bool OnMediaButtonEvent(Intent mediaButtonEvent)
        {
            // Shares the key mapping with the broadcast receiver, so both paths send the same
            // commands. Returning false leaves the event to MediaSessionCompat's default handling.
            return MediaButtonHandler.OnMediaButtonEvent(mediaButtonEvent, Context, ServiceType);
        }

        /// <summary>
        /// Gets the type of the service.
        /// </summary>
        /// <value>The type of the service.</value>
        protected abstract Type ServiceType { get; }
    }
}
