/*
 * Shows Android alert dialogs and text-input dialogs on whatever activity the activity monitor
 * reports as current, posting the construction through InvokeOnUiThread. When ShowDialog runs with
 * no current activity, its arguments are stored and a handler on the monitor's PropertyChanged
 * waits for an activity to appear, then builds the stored dialog and unsubscribes. ActivityMonitor
 * and InvokeOnUiThread are used without null checks, so both must be set before any Show method is
 * called. The most recently shown dialog is kept so DismissLastDialog can close it.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Stingray.Logging.API;
using Cyrodor.UI.Android.API.Monitor;
using Cyrodor.UI.Core.PopupDialog;
using Stingray.Utils.API;
using Object = Java.Lang.Object;

namespace Cyrodor.UI.Android.API.PopupDialog
{
    public class AndroidPopupDialog : PopupDialogBase
    {
        /// <summary>
        /// Assigned inside the UI-thread callbacks, so it stays null until posted work has shown a
        /// dialog, and it is null again after DismissLastDialog.
        /// </summary>
        protected Dialog LastDialog { get; set; }

        public IActivityMonitor ActivityMonitor { get; set; }

        public Action<Action> InvokeOnUiThread { get; set; }

        /// <summary>
        /// Holds a single pending dialog: a second ShowDialog call while no activity exists
        /// replaces the first call's data, so only the latest is shown later.
        /// </summary>
        private DialogData queuedDialogData;

        public override void DismissLastDialog()
        {
            if (LastDialog != null)
            {
                LastDialog.Dismiss();
                LastDialog = null;
            }
        }

        public override void ShowDialog(string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback)
        {
            if (ActivityMonitor.CurrentActivity != null)
            {
                MakeDialog(ActivityMonitor.CurrentActivity, title, message, positiveButtonName, positiveCallback, dismissButtonName, dismissCallback);
            }
            else
            {
                queuedDialogData = new DialogData
                {
                    Title = title,
                    Message = message,
                    PositiveButtonName = positiveButtonName,
                    PositiveCallback = positiveCallback,
                    DismissButtonName = dismissButtonName,
                    DismissCallback = dismissCallback
                };

                Logs.Info($"{nameof(AndroidPopupDialog)}-{nameof(ShowDialog)}: Activity is null, setting dialog data info...", "stingray_ui_android");

                ActivityMonitor.PropertyChanged += ActivityMonitorOnPropertyChanged;
            }
        }

        public override void ShowInputDialog(string title, string defaultInputValue, int maxInputLength,
            string doneLabel, string cancelLabel, Action<string> acceptChangeCallback)
        {
            // The activity is read on the UI thread; if none exists at that point the input dialog
            // is dropped and acceptChangeCallback is never invoked, because nothing is queued for
            // this kind of dialog.
            InvokeOnUiThread(() =>
            {
                var activity = ActivityMonitor.CurrentActivity;

                if (activity != null)
                {
                    var builder = new AlertDialog.Builder(activity);
                    var titleView = new TextView(activity)
                    {
                        Text = title,
                        Gravity = GravityFlags.Center
                    };
                    titleView.SetPadding(30, 30, 30, 30);
                    titleView.SetTextSize(ComplexUnitType.Sp, 23);

                    builder.SetCustomTitle(titleView);
                    var input = new EditText(activity)
                    {
                        Text = defaultInputValue
                    };
                    // Caps typed input at maxInputLength characters.
                    input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxInputLength) });

                    builder.SetView(input);

                    builder.SetPositiveButton(doneLabel, delegate
                    {
                        // Reads the field's text when Done is pressed, so the callback gets the
                        // edited value.
                        acceptChangeCallback(input.Text);
                    });
                    builder.SetCancelable(true);
                    LastDialog = builder.Show();
                }
            });
        }

        public override void ShowLoaderDialog(Promise<StingrayVoid, StingrayVoid> loadingPromise)
        {
        }

        /// <summary>
        /// The posted lambda captures every argument, so the activity passed in is the one used
        /// even if the current activity changes before the UI thread runs it.
        /// </summary>
        protected virtual void MakeDialog(Activity activity, string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback)
        {
            InvokeOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(activity);
                if (title != null)
                {
                    var titleView = new TextView(activity)
                    {
                        Text = title,
                        Gravity = GravityFlags.Center
                    };
                    titleView.SetPadding(30, 30, 30, 30);
                    titleView.SetTextSize(ComplexUnitType.Sp, 23);

                    builder.SetCustomTitle(titleView);
                }
                builder.SetMessage(message);

                builder.SetCancelable(true);

                // The positive button appears only when it has both a non-empty label and a
                // callback; the negative button below is always added, and its callback is
                // optional.
                if (!string.IsNullOrEmpty(positiveButtonName) && positiveCallback != null)
                {
                    builder.SetPositiveButton(positiveButtonName, delegate
                    {
                        positiveCallback();
                    });
                }
                builder.SetNegativeButton(dismissButtonName, delegate
                {
                    if (dismissCallback != null)
                    {
                        dismissCallback();
                    }
                });
                LastDialog = builder.Show();

                // The message TextView exists only after Show, so its size and padding are
                // adjusted here rather than on the builder; a null lookup is skipped.
                var dialogText = LastDialog.FindViewById<TextView>(global::Android.Resource.Id.Message);
                if (dialogText != null)
                {
                    dialogText.SetTextSize(ComplexUnitType.Sp, 18);
                    dialogText.SetPadding(30, 30, 30, 30);
                }
            });
        }

        private void ActivityMonitorOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes of CurrentActivity matter, and a change to null keeps the handler
            // subscribed so it can wait for the next activity.
            if (propertyChangedEventArgs.PropertyName == nameof(ActivityMonitor.CurrentActivity))
            {
                var currentActivity = ActivityMonitor.CurrentActivity;

                if (currentActivity != null)
                {
                    Logs.Info($"{nameof(PopupDialogBase)}-OnCurrentActivityChanged: Displaying queued Dialog", "stingray_ui_android");
                    // Unsubscribing before building the dialog, and clearing queuedDialogData
                    // afterwards, means any later notification finds nothing queued and shows
                    // nothing again.
                    ActivityMonitor.PropertyChanged -= ActivityMonitorOnPropertyChanged;

                    if (queuedDialogData != null)
                    {
                        MakeDialog(currentActivity, queuedDialogData.Title, queuedDialogData.Message, queuedDialogData.PositiveButtonName, queuedDialogData.PositiveCallback, queuedDialogData.DismissButtonName, queuedDialogData.DismissCallback);
                        queuedDialogData = null;
                    }
                }
            }
        }
    }
}
