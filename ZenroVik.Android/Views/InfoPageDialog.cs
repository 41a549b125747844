/*
 * Builds the info dialog in code: a white vertical LinearLayout padded on every side, holding a
 * right-aligned close button, three plain text views and three link views, added top to bottom in
 * that order. The link addresses come from LegalDocsModel.GenerateLink for each LegalDocType, and
 * the texts from the Strings resources. Nothing here opens a link.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using ZenroVik.Network;
using ZenroVik.Resources;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// The main menu's info page: the three info texts, the links to the legal documents (terms
    /// and conditions, privacy policy, copyright) and a close button. Each link shows the
    /// document's title and holds its address as its ContentDescription.
    /// </summary>
    public class InfoPageDialog : Dialog
    {
        /// <summary>
        /// SetPadding takes raw pixels, so this is 30 pixels on all four sides, not a
        /// density-independent size.
        /// </summary>
        private const int PADDING = 30;

        public InfoPageDialog(Context context, LegalDocsModel legalDocs) : base(context)
        {
            var panel = new LinearLayout(context)
            {
                Orientation = Orientation.Vertical
            };
            panel.SetPadding(PADDING, PADDING, PADDING, PADDING);
            panel.SetBackgroundColor(Color.White);

            var closeButton = new Button(context)
            {
                Id = global::Android.Resource.Id.Button2,
                Text = "X",
                ContentDescription = "Close"
            };
            closeButton.Click += delegate
            {
                Dismiss();
            };
            // WrapContent keeps the button to its text size, and right gravity inside the vertical
            // layout puts it at the right edge.
            panel.AddView(closeButton, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Right
            });

            AddText(panel, Strings.InfoPageText1);
            AddText(panel, Strings.InfoPageText2);
            AddText(panel, Strings.InfoPageText3);

            AddLink(panel, Strings.TermsAndConditions, legalDocs.GenerateLink(LegalDocType.TermsAndConditions));
            AddLink(panel, Strings.PrivacyPolicy, legalDocs.GenerateLink(LegalDocType.PrivacyPolicy));
            AddLink(panel, Strings.Copyright, legalDocs.GenerateLink(LegalDocType.Copyright));

            // The content view is set last, once every view is in the panel.
            SetContentView(panel);
        }

        private static void AddText(LinearLayout panel, string text)
        {
            panel.AddView(new TextView(panel.Context)
            {
                Text = text
            });
        }

        private static void AddLink(LinearLayout panel, string title, string link)
        {
            // The view shows only the title and has no click handler; the address is kept in
            // ContentDescription, the text that accessibility services read out.
            panel.AddView(new TextView(panel.Context)
            {
                Text = title,
                ContentDescription = link
            });
        }
    }
}
