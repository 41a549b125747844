using TweenEngine;

namespace Cyrodor.UI.Core.Carousel
{
	/// <summary>
	/// Custom tween accessor used to animate carousel
	/// </summary>
	public class CarouselAccessor : TweenAccessor<StingrayCarousel>
	{
		/// <summary>
		/// Specify value to create carousel tween
		/// </summary>
		public const int CAROUSEL_TWEEN_TYPE = 0;
		
		/// <summary>
		/// Set new value from tween to carousel
		/// </summary>
		/// <param name="target">Carousel to change</param>
		/// <param name="tweenType">Type of value, to change</param>
		/// <param name="newValues">New value</param>
		public override void SetValues(StingrayCarousel target, int tweenType, float[] newValues)
		{
			// Tween values are floats while ScrollPosition is an int, so each frame rounds; the
			// setter then clamps to the valid range.
			target.ScrollPosition = System.Convert.ToInt32(newValues[0]);
		}

		/// <summary>
		/// Get current carousel values for tween
		/// </summary>
		/// <param name="target">Carousel object</param>
		/// <param name="tweenType">Type of value, to get</param>
		/// <param name="returnValues">Value received</param>
		public override int GetValues(StingrayCarousel target, int tweenType, float[] returnValues)
		{
			// Only one value is animated, so the count returned to the tween engine is 1.
			returnValues[0] = target.ScrollPosition;
			return 1;
		}
	}
}
