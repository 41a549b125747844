using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Caches;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Core.Utils;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Android.API.Component
{
    /// <summary>
    /// One selector of a view selector: a background image filling the view with its title
    /// centred over it. A tap anywhere on it runs the click action given to SetData.
    /// </summary>
    public class CyrodorViewSelector : FrameLayout, IStingrayViewSelector
    {
        private Action clickAction;

        public CyrodorViewSelector(Context context) : base(context)
        {
            Initialize();
        }

        public CyrodorViewSelector(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CyrodorViewSelector(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public IStingrayAsyncImageView BackgroundImage { get; set; }

        /// <summary>
        /// No expand button is built; one set here is only kept.
        /// </summary>
        public IStingrayButton ExpandButton { get; set; }

        public IStingrayText Title { get; set; }

        /// <summary>
        /// The image is loaded only when both an image uri and a cache are given. The model id
        /// becomes the element id when test ids are enabled.
        /// </summary>
        public void SetData(string title, Uri imageUri, ICyrodorCache cache, Action onClickAction, string modelId)
        {
            Title.TextValue = title;
            clickAction = onClickAction;

            if (DeviceUtils.EnableTestId)
            {
                ContentDescription = modelId;
            }

            BackgroundImage.Cache = cache;
            if (imageUri != null && cache != null)
            {
                BackgroundImage.LoadImage(imageUri);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click -= OnClick;
                clickAction = null;
                BackgroundImage?.CancelDelegate();
            }

            base.Dispose(disposing);
        }

        private void Initialize()
        {
            var image = new CyrodorAsyncImageView(Context);
            AddView(image, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            BackgroundImage = image;

            var title = new StingrayTextView(Context) { Gravity = GravityFlags.Center };
            AddView(title, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Center));
            Title = title;

            Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            clickAction?.Invoke();
        }
    }
}
