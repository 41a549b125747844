namespace Cyrodor.UI.Core.Parallax
{
	/// <summary>
	/// Moves a parallax effect between its start (0) and end (1); 0.5 is halfway.
	/// </summary>
	public interface IParallaxPosition
	{
		#region Methods

		/// <summary>
		/// Sets the position of the bridge
		/// </summary>
		/// <param name="position">
		/// A float between 0 and 1 representing the position you want the parallax to go. 0 is the start point of the parallax while 1 is the end point
		/// </param>
		/// <param name="animated">
		/// A boolean to decide wether you want to do an animation for going to the position, or if you want the parallax to go immediately to the given position
		/// </param>
		void SetParallaxPosition(float position, bool animated);

		#endregion
	}
}
