namespace ZenroVik.Network.DataSources
{
	/// <summary>
	/// Whether the app is unlocked. Stored by member name in the play logs and sent lowercased.
	/// Demo is first, so an app type not yet set reads as Demo.
	/// </summary>
	public enum AppType
	{
		Demo,
		Full
	}
}
