/*
 * Implements IStingrayTimerPicker with a TimePickerDialog rather than a view, built on the
 * activity from ActivityService. Showing and dismissing the dialog stand in for visibility and for
 * being added to a parent. The hour and minute the user chooses reach TimerSetDelegate as one
 * TimeSpan.
 */
using Android.App;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core.Component;
using TimePicker = Android.Widget.TimePicker;
using R = Android.Resource;
using System;
using Android.Text;

namespace Cyrodor.UI.Android.API.Component
{
    public class StingrayTimerPicker : IStingrayTimerPicker
    {
        private readonly TimePickerDialog timePicker;

        public StingrayTimerPicker()
        {
            var activity = ActivityService.Service.Activity;

            var themedContext = new global::Android.Support.V7.View.ContextThemeWrapper(activity,
                16973934);
            // The dialog opens at 0:01 in 24-hour mode. The callback turns hour and minute into
            // minutes, so 13:45 becomes 825 minutes. TimerSetDelegate must be set before the user
            // confirms, since Invoke is called on it without a null check.
            timePicker = new TimePickerDialog(themedContext,
                (sender, args) => { TimerSetDelegate.Invoke(TimeSpan.FromMinutes(args.HourOfDay * 60 + args.Minute)); },
                0, 1, true);
        }

        public Action<TimeSpan> TimerSetDelegate { get; set; }

        /// <summary>
        /// Stored only; nothing here applies it to the dialog.
        /// </summary>
        public bool Enabled { get; set; }

        public Visibility VisibilityState
        {
            // Any state other than showing reads as Gone.
            get => timePicker.IsShowing ? Visibility.Visible : Visibility.Gone;
            set
            {
                if (value != Visibility.Visible)
                {
                    timePicker.Dismiss();
                    return;
                }

                timePicker.Show();
            }
        }


        /// <summary>
        /// The container is not used; adding to a parent just shows the dialog.
        /// </summary>
        public void AddToParent(object container)
        {
            timePicker.Show();
        }

        public void Dispose()
        {
            timePicker.Dismiss();
            timePicker.Dispose();
        }

        /// <summary>
        /// Only the Hours and Minutes parts are used, so a span of 1 day 2 hours 30 minutes sets
        /// 2:30.
        /// </summary>
        public void SetTime(TimeSpan timeSpan)
        {
            timePicker.UpdateTime(timeSpan.Hours, timeSpan.Minutes);
        }

        public void SetTitle(string title)
        {
            var titleView = new StingrayTextView(ActivityService.Service.Activity) { Text = title };
            // 10 dp is converted to pixels with the system display metrics and used as padding on
            // every side.
            var dp10 = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.System.DisplayMetrics);
            titleView.SetPadding(dp10, dp10, dp10, dp10);
            titleView.SetTextSize(ComplexUnitType.Sp, 24);
            timePicker.SetCustomTitle(titleView);
        }
    }
}
