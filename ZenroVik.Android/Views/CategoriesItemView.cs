using Android.Content;
using Android.Views;
using Android.Widget;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A square category card of the main menu carousel, showing the category's picture.
    /// </summary>
    public class CategoriesItemView : CarouselItemView
    {
        private readonly int drawableId;
        private readonly int size;

        public CategoriesItemView(Context context, int drawableId, int size) : base(context)
        {
            this.drawableId = drawableId;
            this.size = size;
        }

        /// <summary>
        /// Builds the card: the category picture filling a size × size square.
        /// </summary>
        public void Initialize()
        {
            var image = new ImageView(Context);
            image.SetImageResource(drawableId);
            AddView(image, new FrameLayout.LayoutParams(size, size));
        }
    }
}
