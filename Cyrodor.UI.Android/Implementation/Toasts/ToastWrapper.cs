/*
 * Passes toast properties and calls straight through to the Android Toast it holds, letting
 * ToastImpl work against IToastWrapper. Toast must be set before any other member is used.
 */
using Android.Views;
using Android.Widget;
using View = global::Android.Views.View;

namespace Cyrodor.UI.Android.Implementation.Toasts {
    internal class ToastWrapper : IToastWrapper {
        public ToastLength Duration { 
            get { return Toast.Duration; } 
            set { Toast.Duration = value; }
        }

        public Toast Toast { get; set; }

        public View View {
            get { return Toast.View; }
            set { Toast.View = value; }
        }

        public void Cancel() {
            Toast.Cancel();
        }
        
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) {
            Toast.SetGravity(gravity, xOffset, yOffset);
        }

        public void Show() {
            Toast.Show();
        }
    }
}
