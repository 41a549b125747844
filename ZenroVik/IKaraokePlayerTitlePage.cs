namespace ZenroVik
{
	/// <summary>
	/// The song title page shown before the player.
	/// </summary>
	public interface IKaraokePlayerTitlePage
	{
	}
}
