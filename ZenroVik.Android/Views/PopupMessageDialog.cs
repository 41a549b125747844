using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZenroVik.Resources;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A message box: the message, and an OK button that closes it. Its views carry the ids of
    /// an alert dialog's message and positive button.
    /// </summary>
    public class PopupMessageDialog : Dialog
    {
        private const int PADDING = 30;

        private readonly TextView messageTextView;

        public PopupMessageDialog(Context context) : base(context)
        {
            var panel = new LinearLayout(context)
            {
                Orientation = Orientation.Vertical
            };
            panel.SetPadding(PADDING, PADDING, PADDING, PADDING);
            panel.SetBackgroundColor(Color.White);

            messageTextView = new TextView(context)
            {
                Id = global::Android.Resource.Id.Message
            };
            panel.AddView(messageTextView);

            var okButton = new Button(context)
            {
                Id = global::Android.Resource.Id.Button1,
                Text = Strings.OK
            };
            okButton.Click += delegate
            {
                Dismiss();
            };
            panel.AddView(okButton, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Right
            });

            SetContentView(panel);
        }

        /// <summary>
        /// The message shown.
        /// </summary>
        public string MessageTextView
        {
            get { return messageTextView.Text; }
            set { messageTextView.Text = value; }
        }
    }
}
