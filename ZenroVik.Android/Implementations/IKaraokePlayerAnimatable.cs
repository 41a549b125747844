namespace ZenroVik.Android.Implementations
{
	/// <summary>
	/// The two values the player's tweens drive through KaraokePlayerAccessor: opacity and the
	/// vertical position.
	/// </summary>
	public interface IKaraokePlayerAnimatable
	{
		float Alpha { get; set; }

		float Y { get; set; }
	}
}
