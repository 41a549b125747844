namespace ZenroVik.Network.DataSources
{
	/// <summary>
	/// Which mix of a song is played. Stored by member name in the play logs.
	/// </summary>
	public enum MixType
	{
		/// <summary>
		/// The music only; sent as "A".
		/// </summary>
		A,

		/// <summary>
		/// The music with the lead voice (C mix); sent as "C".
		/// </summary>
		Voice
	}
}
