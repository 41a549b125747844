namespace Cyrodor.UI.Core.Parallax
{
	/// <summary>
	/// The app's parallax position: where the effect stands between its start (0) and its end
	/// (1). The main menu's parallax views move by scroll position themselves, so nothing reads
	/// it.
	/// </summary>
	public class StingrayParallax : IParallaxPosition
	{
		public float Position { get; private set; }

		/// <summary>
		/// Keeps the position within 0 to 1; there is nothing to animate, so the position is set at
		/// once either way.
		/// </summary>
		public void SetParallaxPosition(float position, bool animated)
		{
			Position = position < 0 ? 0 : (position > 1 ? 1 : position);
		}
	}
}
