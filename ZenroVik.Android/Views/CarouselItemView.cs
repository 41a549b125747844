using Android.Content;
using Android.Widget;
using Cyrodor.UI.Core.Carousel;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// One card of a CarouselView. The carousel scales it as it moves towards or away from the
    /// centre. A click waits for the carousel to stop moving: OnClick marks the item, and the
    /// carousel calls OnAnimDone once it has stopped.
    /// </summary>
    public abstract class CarouselItemView : FrameLayout, ICarouselItem
    {
        protected CarouselItemView(Context context) : base(context)
        {
        }

        public bool WaitingForAnim { get; set; }

        /// <summary>
        /// Clears the wait; items with an action of their own run it after this.
        /// </summary>
        public virtual void OnAnimDone()
        {
            WaitingForAnim = false;
        }

        public virtual void OnClick()
        {
            WaitingForAnim = true;
        }

        /// <summary>
        /// Scales the card around its centre, 1 being its full size.
        /// </summary>
        public void SetScale(float scaleValue)
        {
            ScaleX = scaleValue;
            ScaleY = scaleValue;
        }
    }
}
