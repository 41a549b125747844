namespace Cyrodor.UI.Core.Carousel
{
	/// <summary>
	/// Holds the state of the carousel animation.
	/// </summary>
	public enum CarouselAnimationState
	{
		/// <summary>
		/// The carousel is not animating.
		/// </summary>
		Stopped,

		/// <summary>
		/// The carousel is currently animating.
		/// </summary>
		Animating
	}
}
