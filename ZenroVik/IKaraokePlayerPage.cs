namespace ZenroVik
{
	/// <summary>
	/// The karaoke player page.
	/// </summary>
	public interface IKaraokePlayerPage
	{
		/// <summary>
		/// Closes the player, as its back button does.
		/// </summary>
		void OnCloseAction();
	}
}
