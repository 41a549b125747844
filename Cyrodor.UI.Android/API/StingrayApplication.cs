/*
 * Android Application base that keeps a lock-guarded table of view models by key and relays the
 * shared ActivityMonitor's state. Activities report themselves through SetCurrentActivity and
 * RemoveCurrentActivity. When the monitor's ApplicationInBackground flag changes, the matching
 * OnEnterBackground or OnEnterForeground hook runs. Subclasses supply CreateViewModel and store
 * its results with SetViewModel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Media;
using Cyrodor.UI.Android.API.Connectivity;
using Cyrodor.UI.Android.API.Monitor;
using Cyrodor.UI.Android.Implementation.Monitor;
using Cyrodor.UI.Core;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API
{
    public abstract class StingrayApplication : Application, IStoreViewModel, IConnectivityUpdate
    {
        /// <summary>
        /// The monitor is the shared static Instance, so every reader of its CurrentActivity sees
        /// what this class sets.
        /// </summary>
        private readonly ActivityMonitor activityMonitor = ActivityMonitor.Instance;
        private readonly Dictionary<string, ViewModel> viewModels = new Dictionary<string, ViewModel>();

        protected StingrayApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            activityMonitor.PropertyChanged += ActivityMonitorOnPropertyChanged;
        }

        public abstract ViewModel CreateViewModel(string key, Type viewModelType);

        public virtual void OnConnectivityStatusChanged() { }

        public void CheckForBackgroundApplication()
        {
            activityMonitor.CheckForBackgroundApplication();
        }

        public ViewModel GetViewModel(string key)
        {
            lock (viewModels)
            {
                ViewModel value;
                // A null key, or a key never stored, returns null rather than throwing.
                if (key != null && viewModels.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            return null;
        }

        public void RemoveCurrentActivity(FragmentActivity activity)
        {
            // The monitor is cleared only if the leaving activity is still the current one, so a
            // late call from an old activity does not wipe out a newer one already set.
            if (activity == activityMonitor.CurrentActivity)
            {
                activityMonitor.CurrentActivity = null;
            }
        }

        public void RemoveViewModel(string key)
        {
            if (key == null) return;
            lock (viewModels)
            {
                viewModels.Remove(key);
            }
        }

        public void SetCurrentActivity(FragmentActivity activity)
        {
            activityMonitor.CurrentActivity = activity;
        }

        private void ActivityMonitorOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(ActivityMonitor.ApplicationInBackground))
            {
                // Each change of the flag calls exactly one of the two hooks.
                if (activityMonitor.ApplicationInBackground)
                {
                    OnEnterBackground();
                }
                else
                {
                    OnEnterForeground();
                }
            }
        }

        protected virtual void OnEnterBackground() { }

        protected virtual void OnEnterForeground() { }

        protected void SetViewModel(string key, ViewModel viewModel)
        {
            if (key != null)
            {
                lock (viewModels)
                {
                    // Dictionary.Add throws ArgumentException for a key already present; a null
                    // key is ignored silently.
                    viewModels.Add(key, viewModel);
                }
            }
        }
    }
}
