using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Core.Carousel;
using TweenEngine;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A horizontal row of CarouselItemViews driven by a StingrayCarousel: the carousel keeps the
    /// scroll position, snapping, flings, item scales and clicks, and this view places the items
    /// and turns touches into carousel moves. The item at the scroll position sits in the middle
    /// of the screen; scroll position n × itemSize centres item n.
    /// </summary>
    public class CarouselView : FrameLayout, ICarouselBridge
    {
        /// <summary>
        /// Turns the detector's gestures into carousel moves: a horizontal drag scrolls, a fling
        /// throws, a tap near the middle clicks the centred item and a tap aside moves one item.
        /// </summary>
        private class GestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
        {
            private readonly CarouselView carouselView;

            public GestureListener(CarouselView carouselView)
            {
                this.carouselView = carouselView;
            }

            public bool OnDown(MotionEvent e)
            {
                carouselView.dragging = false;
                carouselView.flung = false;
                return true;
            }

            public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                carouselView.flung = true;
                carouselView.carousel.Fling(carouselView.carousel.ScrollPosition, velocityX, velocityY);
                carouselView.NotifyWaitingItems();
                return true;
            }

            public void OnLongPress(MotionEvent e)
            {
            }

            public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                var carousel = carouselView.carousel;
                if (!carouselView.dragging)
                {
                    carouselView.dragging = true;
                    carouselView.dragPosition = carousel.ScrollPosition;
                }

                // distanceX is the finger's move to the left, which brings the next items in.
                carouselView.dragPosition = Math.Max(0, Math.Min(carouselView.dragPosition + distanceX, carousel.MaxScroll()));
                carousel.ScrollTo((int)Math.Round(carouselView.dragPosition));
                return true;
            }

            public void OnShowPress(MotionEvent e)
            {
            }

            public bool OnSingleTapUp(MotionEvent e)
            {
                // The sign of the distance from the middle chooses the side to move to when the
                // tap is not on the centred item.
                carouselView.carousel.SingleTap(carouselView.carousel.ScrollPosition, e.GetX() - carouselView.screenWidth / 2f);
                carouselView.NotifyWaitingItems();
                return true;
            }
        }

        private StingrayCarousel carousel;
        private GestureDetector gestureDetector;
        private List<CarouselItemView> items = new List<CarouselItemView>();
        private int itemSize;
        private int screenWidth;
        private bool dragging;
        private bool flung;
        private float dragPosition;

        public CarouselView(Context context) : base(context)
        {
        }

        public CarouselView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CarouselView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Raised with the clicked item view as sender.
        /// </summary>
        public event EventHandler<ItemClickEventArgs> ItemClicked;

        /// <summary>
        /// Raised with this view as sender when the carousel starts or stops moving.
        /// </summary>
        public event EventHandler<CarouselAnimationStateChangeEventArgs> AnimationStateChanged;

        /// <summary>
        /// While set, the carousel ignores touches, which then go to the views under it.
        /// </summary>
        public bool LockScroll { get; set; }

        object ICarouselBridge.View
        {
            get { return this; }
        }

        public void Initialize()
        {
            carousel = new StingrayCarousel
            {
                CarouselBridge = this,
                TweenSystem = StingrayTweenSystem.GetTweenSystemInstance()
            };
            carousel.ItemClicked += delegate (object sender, ItemClickEventArgs args)
            {
                ItemClicked?.Invoke(sender, args);
            };
            carousel.AnimationStateChanged += delegate (object sender, CarouselAnimationStateChangeEventArgs args)
            {
                AnimationStateChanged?.Invoke(sender, args);
                NotifyWaitingItems();
            };
            gestureDetector = new GestureDetector(Context, new GestureListener(this));
        }

        /// <summary>
        /// Replaces the items. Each takes an itemSize square; screenWidth is the width the
        /// carousel spans, whose middle holds the centred item.
        /// </summary>
        public void SetData(List<CarouselItemView> items, int itemSize, int screenWidth)
        {
            RemoveAllViews();
            carousel.CarouselItems.Clear();

            this.items = items;
            this.itemSize = itemSize;
            this.screenWidth = screenWidth;
            foreach (var item in items)
            {
                AddView(item, new FrameLayout.LayoutParams(itemSize, itemSize));
                carousel.CarouselItems.Add(item);
            }

            carousel.ItemWidth = itemSize;
            // Keeps the scroll position within the new items and places and scales them.
            carousel.InitializeItemSize();
        }

        public void SetCarouselMinScale(float minScale)
        {
            carousel.MinScaleValue = minScale;
        }

        /// <summary>
        /// When allowed, an upward fling clicks the centred item.
        /// </summary>
        public void AllowFlingSelect(bool allow)
        {
            carousel.AllowFlingSelect = allow;
        }

        public void MoveToItemIndex(int index, bool animated)
        {
            carousel.MoveToItemIndex(index, animated);
        }

        public int MiddleIndex()
        {
            return carousel.MiddleIndex();
        }

        public int CurrentScrollPosition()
        {
            return carousel.ScrollPosition;
        }

        public int MaxScroll()
        {
            return carousel.MaxScroll();
        }

        /// <summary>
        /// Places item n at the middle of the screen minus the scroll, n item sizes apart.
        /// </summary>
        public void SetContentPosition(int x)
        {
            float left = (screenWidth - itemSize) / 2f - x;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SetX(left + i * itemSize);
            }
        }

        /// <summary>
        /// The carousel takes every touch itself, so its items never get one.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return !LockScroll;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Snapping needs at least one item, so an empty carousel takes no touch either.
            if (LockScroll || carousel.CarouselItems.Count == 0)
            {
                return false;
            }

            gestureDetector.OnTouchEvent(e);

            // A drag that ends without a fling snaps to the nearest item.
            if ((e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel) && dragging)
            {
                dragging = false;
                if (!flung)
                {
                    carousel.EndMove(carousel.ScrollPosition);
                    NotifyWaitingItems();
                }
            }
            return true;
        }

        /// <summary>
        /// Once the carousel has stopped, the items clicked meanwhile act.
        /// </summary>
        private void NotifyWaitingItems()
        {
            if (carousel.AnimationState != CarouselAnimationState.Stopped)
            {
                return;
            }

            foreach (var item in items.ToArray())
            {
                if (item.WaitingForAnim)
                {
                    item.OnAnimDone();
                }
            }
        }
    }
}
