namespace Cyrodor.UI.Core.Connectivity
{
	/// <summary>
	/// Connection types available, for example to let the app know if it should start downloading some data
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// Device is disconnected from network
		/// </summary>
		Disconnected,

		/// <summary>
		/// Is connected to wifi
		/// </summary>
		Wifi,

		/// <summary>
		/// Is connected to anything but wifi (eg. 3G)
		/// </summary>
		Other
	}
}
