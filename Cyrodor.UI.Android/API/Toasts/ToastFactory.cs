/*
 * Creates a toast bound to the current activity and lets subclasses apply its settings through
 * LoadSettings. With no current activity it returns null, so callers must handle a missing toast.
 */
using Android.Support.V4.App;
using Cyrodor.UI.Android.API.Monitor;
using Cyrodor.UI.Android.Implementation.Toasts;
using Cyrodor.UI.Core.Toast;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API.Toasts
{
    public abstract class ToastFactory : IToastFactory
    {
        public IActivityMonitor ActivityMonitor { get; set; }

        public IToast Create(ToastSettings setting)
        {
            var activity = ActivityMonitor.CurrentActivity;
            if (activity != null)
            {
                var toast = ObjectFactory.Create<ToastImpl>();
                // The context is set before LoadSettings, so the settings are applied to a toast
                // that already has its activity.
                toast.SetContext(activity);
                LoadSettings(toast, setting);
                return toast;
            }
            return null;
        }

        protected abstract void LoadSettings(IAndroidToast toast, ToastSettings settings);
    }
}
