using System;
using System.Collections.Generic;
using System.Linq;
using TweenEngine;

namespace Cyrodor.UI.Core.Carousel
{
    /// <summary>
    /// Carousel class
    /// </summary>
    public class StingrayCarousel
    {
        /// <summary>
        /// Default snap duration in seconds, shortened by AnimatedMove when a fullDistance is
        /// given.
        /// </summary>
        internal const float ANIMATION_DURATION = 0.5f;
        /// <summary>
        /// A tap selects only within 80% of half an item width from centre, e.g. 40 px for a 100 px
        /// item.
        /// </summary>
        internal const float ITEM_SELECT_ZONE = 0.8f;
        /// <summary>
        /// Fling target is the scroll position minus velocityX * 0.2, e.g. velocity 1000 moves the
        /// target 200 px back.
        /// </summary>
        private const float FLING_VELOCITY_COEF = 0.2f;

        private readonly List<ICarouselItem> carouselItems;
        private int activeItemPosition;
        private CarouselAnimationState animationState;
        private int scrollPosition;
        private Tween tween;
        private IStingrayTweenSystem tweenSystem;

        public StingrayCarousel()
        {
            MinScaleValue = 0.75f;
            AllowFlingSelect = false;
            animationState = CarouselAnimationState.Stopped;
            carouselItems = new List<ICarouselItem>(10);
            PercentOfItemBeforeMoving = 0.5f;
        }

        /// <summary>
        /// Event for animation state changing
        /// </summary>
        private EventHandler<CarouselAnimationStateChangeEventArgs> animationStateChanged =
            (a, b) => {};

		/// <summary>
		/// Event for animation state changing
		/// </summary>
		public event EventHandler<CarouselAnimationStateChangeEventArgs> AnimationStateChanged
        {
            // Adding the same handler twice is ignored, so each subscriber fires once per state
            // change.
            add
            {
                // The no-op initial delegate keeps the invocation list non-null, so Invoke needs
                // no null check.
                if (!animationStateChanged.GetInvocationList().Contains(value))
                {
                    animationStateChanged += value;
                }
            }
            remove { animationStateChanged -= value; }
        }

        private EventHandler<ItemClickEventArgs> itemClicked = (a, b) => { };

		/// <summary>
		/// Event on item click
		/// </summary>
        public event EventHandler<ItemClickEventArgs> ItemClicked
        {
            // Duplicate subscriptions are ignored, matching AnimationStateChanged.
            add
            {
                if (!itemClicked.GetInvocationList().Contains(value))
                {
                    itemClicked += value;
                }
            }
            remove { itemClicked -= value; }
        }

        /// <summary>
        /// Actual item position
        /// </summary>
        public int ActiveItemPosition
        {
            get { return activeItemPosition; }
        }

        /// <summary>
        /// List of carousel items
        /// </summary>
        public IList<ICarouselItem> CarouselItems
        {
            get { return carouselItems; }
        }


        /// <summary>
        /// Fling select flag
        /// </summary>
        public bool AllowFlingSelect { get; set; }

        /// <summary>
        /// Carousel animation state holder
        /// </summary>
        public CarouselAnimationState AnimationState
        {
            get { return animationState; }
            internal set
            {
                if (value != animationState)
                {
                    animationState = value;
                    animationStateChanged.Invoke(CarouselBridge.View, new CarouselAnimationStateChangeEventArgs() { State = animationState });
                }
            }
        }

        /// <summary>
        /// Carousel bridge
        /// </summary>
        public ICarouselBridge CarouselBridge { get; set; }

        /// <summary>
        /// Item width
        /// </summary>
        public int ItemWidth { get; set; }

        /// <summary>
        /// Min value of scale fo carousel items
        /// </summary>
        public float MinScaleValue { get; set; }

        /// <summary>
        /// Offset parameter to calculate when to jump on another page
        /// </summary>
        public float PercentOfItemBeforeMoving { get; set; }

        /// <summary>
        /// Scroll position
        /// </summary>
        public int ScrollPosition
        {
            get
            {
                return scrollPosition;
            }
            internal set
            {
                // Clamped to 0..MaxScroll, so callers may pass overshooting values.
                value = Math.Max(0, Math.Min(value, MaxScroll()));

                if (scrollPosition != value)
                {
                    scrollPosition = value;
                    // Any actual change counts as animating; only the tween callback or explicit
                    // calls set Stopped again.
                    AnimationState = CarouselAnimationState.Animating;
                    UpdateScaleValue();
                }
            }
        }

        /// <summary>
        /// The tween system used for managing animations.
        /// Setting this property will also register tween accessor.
        /// </summary>

        public IStingrayTweenSystem TweenSystem
        {
            get { return tweenSystem; }
            set
            {
                tweenSystem = value;
                // The accessor must be registered before any tween targets this carousel, so
                // TweenSystem has to be set before moving.
                tweenSystem.RegisterAccessor(typeof(StingrayCarousel), new CarouselAccessor());
            }
        }

        /// <summary>
        /// Calculate expected item position with offset
        /// </summary>
        /// <param name="currentScrollPosition">Scroll offset</param>
        /// <returns>Position if item valid</returns>
        public int CalculateExpectedActiveItemPosition(int currentScrollPosition)
        {
            return ExpectedActiveItemPosition(CalculateFinalPosition(currentScrollPosition));
        }

        /// <summary>
        /// End move 
        /// </summary>
        /// <param name="currentScrollPosition">Offset (0 to Max scroll)</param>
        /// <param name="fullDistance">Distance to overscroll</param>
        public void EndMove(int currentScrollPosition, int fullDistance)
        {
            // fullDistance scales the duration by how far is left, e.g. 50 of 200 px gives 0.125
            // s.
            AnimatedMove(FinalPosition(currentScrollPosition), fullDistance);
        }
        /// <summary>
        /// End move
        /// </summary>
        public void EndMove(int currentScrollPosition)
        {
            AnimatedMove(FinalPosition(currentScrollPosition));
        }

        /// <summary>
        /// Animate final move by velocity
        /// </summary>
        /// <param name="currentScrollPosition">Current offset</param>
        /// <param name="velocityX">Horizontal velocity</param>
        /// <param name="velocityY">Vertical velocity</param>
        public void Fling(int currentScrollPosition, float velocityX, float velocityY)
        {
            if (AllowFlingSelect)
            {
                // An upward flick that is more vertical than horizontal selects the snapped item
                // instead of scrolling.
                if (velocityY < 0 && Math.Abs(velocityY) > Math.Abs(velocityX))
                {
                    int position = FinalPosition(currentScrollPosition);
                    // FinalPosition snaps to a multiple of ItemWidth, so this division is exact.
                    int index = position / ItemWidth;

                    SelectItem(index, carouselItems[index]);

                    AnimatedMove(position);
                    return;
                }
            }
            AnimatedMove(FinalPosition(Convert.ToInt32(currentScrollPosition - (velocityX * FLING_VELOCITY_COEF))));
        }
        /// <summary>
        /// Initialize item size
        /// </summary>
        public void InitializeItemSize()
        {
            // Call after ItemWidth or the item list changes, so the position is re-clamped without
            // an animation fighting it.
            StopTween();
            // Assigned to the field directly to skip the Animating state change the property
            // setter would raise.
            scrollPosition = Math.Max(0, Math.Min(scrollPosition, MaxScroll()));
            UpdateScaleValue();
        }

        /// <summary>
        /// Interrupt animation and set carousel state to stopped
        /// </summary>
        public void InterruptAnim()
        {
            StopTween();
            AnimationState = CarouselAnimationState.Stopped;
        }

        /// <summary>
        /// Get maximum scroll
        /// </summary>
        /// <returns>Max scroll value</returns>
        public int MaxScroll()
        {
            // With no items MaxScroll is 0; otherwise it is the offset of the last item, e.g. 5
            // items of 100 px give 400.
            if (carouselItems.Count > 0)
            {
                return ItemWidth * (CarouselItems.Count - 1);
            }
            return 0;
        }

        /// <summary>
        /// Get middle index
        /// </summary>
        /// <returns>Middle index</returns>
        public int MiddleIndex()
        {
            // Lower middle for even counts: 4 items give 1, 5 items give 2; an empty list gives
            // -1.
            return (int) Math.Ceiling(CarouselItems.Count/2f) - 1;
        }

        /// <summary>
        /// Move carousel on pages distance
        /// </summary>
        /// <param name="currentScrollPosition">Offset to jump</param>
        /// <param name="right">To right or left</param>
        public void MoveOneSpace(int currentScrollPosition, bool right)
        {
            if (right)
            {
                //to right
                currentScrollPosition += ItemWidth;
            }
            else
            {
                //to left
                currentScrollPosition -= ItemWidth;
            }
            AnimatedMove(FinalPosition(currentScrollPosition));
        }
        /// <summary>
        /// Move on distance of one page
        /// </summary>
        /// <param name="right">To right or left</param>
        public void MoveOneSpace(bool right)
        {
            // Steps from the snapped active item, not the live scroll position, so a partial drag
            // does not count.
            MoveOneSpace(activeItemPosition * ItemWidth, right);
        }

        /// <summary>
        /// Smoothly move carousel on item index
        /// </summary>
        /// <param name="index">Item index</param>
        /// <param name="animated"> animated move or not</param>
        public void MoveToItemIndex(int index, bool animated)
        {
            // Indexes outside the list are ignored silently.
            if (index >= 0 && index < CarouselItems.Count)
            {
                if (animated)
                {
                    AnimatedMove(index * ItemWidth);
                }
                else
                {
                    ScrollTo(index * ItemWidth);
                    // Forced back to Stopped because the property setter marks every change as
                    // Animating.
                    AnimationState = CarouselAnimationState.Stopped;
                }
            }
        }

        /// <summary>
        /// Move carousel to given position
        /// </summary>
        /// <param name="currentScrollPosition">Current overscroll distance</param>
        /// <param name="fullDistance">Distance to overscroll for one page</param>
        public void MoveToPosition(int currentScrollPosition, int fullDistance, bool forceAnimated)
        {
            AnimatedMove(FinalPosition(currentScrollPosition), fullDistance, forceAnimated);
        }
        /// <summary>
        /// Move carousel to position
        /// </summary>
        public void MoveToPosition(int currentScrollPosition)
        {
           AnimatedMove(FinalPosition(currentScrollPosition));
        }

        /// <summary>
        /// Scroll to position
        /// </summary>
        /// <param name="newScrollPosition">Position to scroll</param>
        public void ScrollTo(int newScrollPosition)
        {
            StopTween();
            ScrollPosition = newScrollPosition;
        }

        /// <summary>
        /// Single tap event handler
        /// </summary>
        /// <param name="scrollX">Scroll offset</param>
        /// <param name="diff">Resudual distance to scroll</param>
        public void SingleTap(int scrollX, float diff)
        {
            // diff is the tap's distance from centre; its sign chooses the direction when outside
            // the select zone.
            if (Math.Abs(diff) < (ItemWidth*0.5f) * ITEM_SELECT_ZONE)
            {
                //select item
                var position = FinalPosition(scrollX);
                var index = position / ItemWidth;
                SelectItem(index, carouselItems[index]);
                AnimatedMove(position);
            }
            else
            {
                //move left or right using one page
                MoveOneSpace(scrollX, diff > 0);
            }
        }

        /// <summary>
        /// fullDistance of 0 keeps the full duration; forceAnimated starts a tween even when
        /// already at the target.
        /// </summary>
        private void AnimatedMove(int targetScrollPosition, int fullDistance = 0, bool forceAnimated = false)
        {
            //if any animation is runing, stop it
            StopTween();
            //if position is same as current, do nothing
            if (ScrollPosition == targetScrollPosition && !forceAnimated)
            {
                AnimationState = CarouselAnimationState.Stopped;
                return;
            }

            //dependent on distance percent, but not less than 0,001
            //set animation duration
            var animationTime = ANIMATION_DURATION;
            if (fullDistance > 0)
            {
                // Fraction of fullDistance still to travel, capped at 1; the 0.001 s floor keeps
                // the duration above zero.
                var percent = (float)Math.Min(fullDistance, Math.Abs(ScrollPosition - targetScrollPosition)) / fullDistance;
                animationTime = Math.Max(0.001f, percent * animationTime);
            }
            AnimationState = CarouselAnimationState.Animating;
            // Cubic ease-out; the callback sets Stopped once the tween completes.
            tween = Tween.To(this, CarouselAccessor.CAROUSEL_TWEEN_TYPE, animationTime)
            .Target(targetScrollPosition)
            .Ease(Equations.Cubic.OUT).SetCallback(TweenCallback);
            TweenSystem.AddTween(tween);
        }

        /// <summary>
        /// Clamps to the scroll range, then rounds to the nearest item boundary; past
        /// PercentOfItemBeforeMoving rounds up.
        /// </summary>
        private int CalculateFinalPosition(int currentScrollPosition)
        {
            if (currentScrollPosition > MaxScroll())
            {
                currentScrollPosition = MaxScroll();
            }
            else if (currentScrollPosition < 0)
            {
                currentScrollPosition = 0;
            }
            var modOfScroll = currentScrollPosition % ItemWidth;
            if (modOfScroll != 0)
            {
                // With width 100 and 0.5, a remainder of 60 rounds up to the next item and 50
                // rounds down.
                if (modOfScroll > ItemWidth * PercentOfItemBeforeMoving)
                {
                    currentScrollPosition += ItemWidth - modOfScroll;
                }
                else
                {
                    currentScrollPosition -= modOfScroll;
                }
            }
            return currentScrollPosition;
        }

        private int ExpectedActiveItemPosition(int finalPosition)
        {
            return CarouselItems.Count == 0 ? 0 : finalPosition / ItemWidth;
        }

        /// <summary>
        /// Side effect: also updates activeItemPosition to the snapped item.
        /// </summary>
        private int FinalPosition(int currentScrollPosition)
        {
            var position = CalculateFinalPosition(currentScrollPosition);
            UpdateActiveItemPosition(position);
            return position;
        }

        private float ScaleRate(float offset)
        {
            // Fraction of an item width scrolled past the active item, capped at 1.
            return Math.Min(Math.Abs(offset)/ItemWidth,1);
        }

        private void SelectItem(int index, object itemSelected)
        {
            itemClicked.Invoke(itemSelected, new ItemClickEventArgs { Index = index });
        }

        private void StopTween()
        {
            // Kill only runs on unfinished tweens; the reference is always cleared so the next
            // move starts fresh.
            if (tween != null && !tween.IsFinished())
            {
                tween.Kill();
            }
            tween = null;
        }

        private void TweenCallback(TweenCallbackTrigger trigger)
        {
            // Only completion ends the animation; other triggers are ignored.
            if (trigger != TweenCallbackTrigger.COMPLETE)
            {
                return;
            }
            StopTween();
            AnimationState = CarouselAnimationState.Stopped;
        }

        private void UpdateActiveItemPosition(int position)
        {
            if (CarouselItems.Count != 0)
            {
                // Division truncates, so an item stays active until the scroll reaches the next
                // boundary.
                activeItemPosition = position / ItemWidth;
            }
            else
            {
                activeItemPosition = 0;
            }
        }

        /// <summary>
        /// Every item goes to MinScaleValue, then the active item shrinks and the next grows in
        /// step with the offset.
        /// </summary>
        private void UpdateScaleValue()
        {
            UpdateActiveItemPosition(scrollPosition);
            CarouselBridge.SetContentPosition(scrollPosition);
            var offset = scrollPosition - activeItemPosition* ItemWidth;
            // E.g. MinScaleValue 0.75 at half an item offset gives 0.125: active 0.875, next
            // 0.875.
            var scale = (1 - MinScaleValue)*(ScaleRate(offset));

            foreach (var carouselItem in carouselItems)
            {
                carouselItem.SetScale(MinScaleValue);
            }
            if (carouselItems.Count > 0)
            {
                CarouselItems[activeItemPosition].SetScale(1-scale);
                if (activeItemPosition < CarouselItems.Count - 1 && offset > 0)
                {
                    CarouselItems[activeItemPosition + 1].SetScale(MinScaleValue + scale);
                }
            }

        }
    }
}
