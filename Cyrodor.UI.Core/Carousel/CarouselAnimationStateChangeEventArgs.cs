/*
 * Carries the new animation state; raised only when the state changes.
 */
namespace Cyrodor.UI.Core.Carousel
{
	public class CarouselAnimationStateChangeEventArgs : System.EventArgs
	{
		
		public CarouselAnimationState State { get; set; }
	}
}
