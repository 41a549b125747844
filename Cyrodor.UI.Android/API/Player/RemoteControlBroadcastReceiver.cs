using System;

using Android.Content;
using Android.Util;

namespace Cyrodor.UI.Android.API.Player
{
    /// <summary>
    /// Remote control broadcast receiver.
    /// </summary>
    public abstract class RemoteControlBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Gets the name of the component.
        /// </summary>
        /// <value>The name of the component.</value>
        public String ComponentName
        {
            // Reports the Java class name of the runtime subclass, not of this abstract type.
            get { return Class.Name; }
        }

        /// <summary>
        /// Called when the broadcast receiver is used.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="intent">Intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // The handled result is discarded. Subclasses choose the destination through
            // ServiceType.
            MediaButtonHandler.OnMediaButtonEvent(intent, context, ServiceType);
        }

        /// <summary>
        /// Gets the type of the service.
        /// </summary>
        /// <value>The type of the service.</value>
        protected abstract Type ServiceType { get; }
    }
}
