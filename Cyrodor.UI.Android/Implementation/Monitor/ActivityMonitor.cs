/*
 * Keeps one shared record of which FragmentActivity is in front and whether the application has
 * gone to the background, and raises a property change only when a value actually changes. Setting
 * a non-null CurrentActivity clears the background flag. CheckForBackgroundApplication sets the
 * flag only when no activity is current, so CurrentActivity must be cleared before that check can
 * report the background.
 */
using Android.Support.V4.App;
using Cyrodor.UI.Android.API.Monitor;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.Implementation.Monitor {
    /** <inheritdoc cref="IActivityMonitor" />*/
    public class ActivityMonitor : NotifyProperty, IActivityMonitor {
        /// <summary>
        /// Created once with the type; Instance always returns this same object.
        /// </summary>
        private static readonly ActivityMonitor INSTANCE = new ActivityMonitor();
        private bool applicationInBackground;
        private FragmentActivity currentActivity;

        /** <summary>Gets an instance of the ActivityMonitor.</summary> */
        public static ActivityMonitor Instance {
            get { return INSTANCE; }
        }


        /** <inheritdoc cref="IActivityMonitor.ApplicationInBackground" />*/
        public bool ApplicationInBackground {
            get { return applicationInBackground; }
            internal set {
                if (!Equals(value, applicationInBackground)) {
                    applicationInBackground = value;
                    NotifyPropertyChanged("ApplicationInBackground");
                }
            }
        }

        /** <inheritdoc cref="IActivityMonitor.CurrentActivity" />*/
        public FragmentActivity CurrentActivity {
            get { return currentActivity; }
            internal set {
                if (value != CurrentActivity) {
                    currentActivity = value;
                    NotifyPropertyChanged("CurrentActivity");

                    // Setting a null activity leaves the flag as it is; only
                    // CheckForBackgroundApplication can set it.
                    if (currentActivity != null) {
                        ApplicationInBackground = false;
                    }
                }
            }
        }


        /** <inheritdoc cref="IActivityMonitor.CheckForBackgroundApplication" />*/
        public void CheckForBackgroundApplication() {
            if (CurrentActivity == null) {
                ApplicationInBackground = true;
            }
        }
    }
}
