/*
 * Shows an Android toast with a custom view, anchored to the top or bottom edge, through an
 * IToastWrapper that the static constructor registers with ObjectFactory. SetContext must run
 * before Show or Cancel, since it creates the wrapper and its Toast.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Stingray.Logging.API;
using Cyrodor.UI.Android.API.Toasts;
using Stingray.Utils.API;
using AndroidGravity = global::Android.Views.GravityFlags;
using ToastAnchor = Cyrodor.UI.Core.Toast.Anchor;
using ToastLength = global::Android.Widget.ToastLength;
using View = global::Android.Views.View;

namespace Cyrodor.UI.Android.Implementation.Toasts {
    internal class ToastImpl : IAndroidToast {
        static ToastImpl() { 
            ObjectFactory.AddItem<IToastWrapper>(() => new ToastWrapper());
        }


        private IToastWrapper toast;
        public ToastAnchor Anchor { get; set; }
        public long Duration { get; set; }
        public int Offset { get; set; }
        public View View { get; set; }


        public virtual void SetContext(Context context) {
            toast = ObjectFactory.CreateAbstract<IToastWrapper>();
            toast.Toast = new Toast(context);
        }


        public void Cancel() {
            toast.Cancel();
        }

        public void Show() {
            // Android toasts have only a short and a long length, so a longer duration only logs a
            // warning.
            if (3500L < Duration) {
                Logs.Warning("ToastImpl.Show: Duration is longer than the maximum duration for an android toast. " +
                            "The duration will not be respected.", "stingray_ui_android");
            }
            AndroidGravity gravity = Anchor == ToastAnchor.Bottom ? AndroidGravity.Bottom : AndroidGravity.Top;
            gravity |= AndroidGravity.FillHorizontal;
            toast.SetGravity(gravity, 0, Offset);
            // Durations above 2000 ms pick Long and all others Short; for example, 3000 gives Long
            // and 2000 gives Short.
            toast.Duration = 2000L < Duration ? ToastLength.Long : ToastLength.Short;
            toast.View = View;
            toast.Show();
        }
    }
}
