using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cyrodor.UI.Android.API.Utils;
using Cyrodor.UI.Core.Component;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Android.API.Caches
{
    /// <summary>
    /// An ImageView that loads its image from a URI through Cache. Only the latest request may set
    /// the image: a new LoadImage or CancelDelegate drops the pending one.
    /// </summary>
    public class CyrodorAsyncImageView : ImageView, IStingrayAsyncImageView
    {
        private CacheDelegate pendingDelegate;

        public CyrodorAsyncImageView(Context context) : base(context)
        {
        }

        public CyrodorAsyncImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CyrodorAsyncImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected CyrodorAsyncImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Must be set before LoadImage; without a cache nothing is loaded.
        /// </summary>
        public ICyrodorCache Cache { get; set; }

        public Visibility VisibilityState
        {
            get => AndroidVisibility.GetViewVisibility(this);
            set => AndroidVisibility.ApplyVisibilityToView(value, this);
        }

        public void CancelDelegate()
        {
            if (pendingDelegate != null)
            {
                Cache?.RemoveDelegate(pendingDelegate);
                pendingDelegate = null;
            }
        }

        public void LoadImage(Uri uri)
        {
            LoadImage(uri, 0, false, null);
        }

        public void LoadImage(Uri uri, bool keepImageWhileLoading)
        {
            LoadImage(uri, 0, keepImageWhileLoading, null);
        }

        public void LoadImage(Uri uri, int version)
        {
            LoadImage(uri, version, false, null);
        }

        public void LoadImage(Uri uri, Action aImageLoadedCallback)
        {
            LoadImage(uri, 0, false, aImageLoadedCallback);
        }

        public void LoadImage(Uri uri, int version, bool keepImageWhileLoading)
        {
            LoadImage(uri, version, keepImageWhileLoading, null);
        }

        /// <summary>
        /// Unless keepImageWhileLoading is set, the current image is cleared at once. The cache may
        /// answer before this call returns (an item already cached) or later on the UI thread; a
        /// failed load leaves the view as it is and does not call the callback. A null uri only
        /// clears the view.
        /// </summary>
        public void LoadImage(Uri uri, int version, bool keepImageWhileLoading, Action aImageLoadedCallback)
        {
            CancelDelegate();

            if (!keepImageWhileLoading)
            {
                SetImageDrawable(null);
            }

            if (uri == null || Cache == null)
            {
                return;
            }

            CacheDelegate cacheDelegate = null;
            cacheDelegate = data =>
            {
                // An answer for a request that was replaced or cancelled is ignored.
                if (cacheDelegate != pendingDelegate)
                {
                    return;
                }
                pendingDelegate = null;

                var bitmap = data as Bitmap;
                if (bitmap != null)
                {
                    SetImageDrawable(new BitmapDrawable(Resources, bitmap));
                    aImageLoadedCallback?.Invoke();
                }
            };
            pendingDelegate = cacheDelegate;
            Cache.RequestItem(uri, version, cacheDelegate);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CancelDelegate();
            }

            base.Dispose(disposing);
        }
    }
}
