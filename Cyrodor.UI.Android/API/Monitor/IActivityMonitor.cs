/*
 * Exposes the current FragmentActivity and whether the application is in background, with
 * property-change notification.
 */
using System.ComponentModel;
using Android.Support.V4.App;

namespace Cyrodor.UI.Android.API.Monitor
{
    public interface IActivityMonitor : INotifyPropertyChanged
    {
        FragmentActivity CurrentActivity { get; }

        bool ApplicationInBackground { get; }
    }
}
