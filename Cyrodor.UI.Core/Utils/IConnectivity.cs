using Cyrodor.UI.Core.Connectivity;

namespace Cyrodor.UI.Core.Utils
{
	/// <summary>
	/// Allows for verification of the connection type (WiFi or not)
	/// </summary>
	public interface IConnectivity
	{
		#region Methods

		/// <summary>
		/// Current connection type: Disconnected, Wifi or Other.
		/// </summary>
		ConnectionType GetConnectionType();

		#endregion
	}
}
