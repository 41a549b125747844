namespace Cyrodor.UI.Core.Carousel
{
	/// <summary>
	/// Defines the carousel interface for carousel implementation and dedicated native backend.
	/// </summary>
	public interface ICarouselBridge
	{
		/// *************************************************************************************************
		/// PUBLIC METHODS
		///
		/// 
		/// <summary>
		/// Moves the content inside the carousel to a the given x position.
		///
		/// </summary>
		void SetContentPosition(int x);

		/// *************************************************************************************************
		/// PUBLIC PROPERTIES
		///
		/// 
		/// <summary>
		/// Gets the view wrapped by the carousel.
		///
		/// </summary>
		object View { get; }
	}
}
