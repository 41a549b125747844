namespace Cyrodor.UI.Core.Carousel
{
	/// <summary>
	/// Defines the carousel item which will be set inside the carousel
	/// </summary>
	public interface ICarouselItem
	{
		/// <summary>
		/// Set while the item waits for the carousel animation to finish before acting on
		/// OnAnimDone.
		/// </summary>
		bool WaitingForAnim { get; set; }

		/// <summary>
		/// Called when the carousel view has finished animate.
		///
		/// </summary>
		void OnAnimDone();

		/// <summary>
		/// Triggers the clic event associated with the carousel item
		///
		/// </summary>
		void OnClick();

		/// <summary>
		/// Sets the scale of the current carousel item
		///
		/// </summary>
		void SetScale(float scaleValue);
	}
}
