/*
 * Provides a device id string, with user preferences assignable for its use.
 */
namespace Cyrodor.UI.Core.Utils
{
	public interface IDeviceId
	{
		#region Properties

		IUserPreference UserPreference { get; set; }

		#endregion

		#region Methods

		string GetId();

		#endregion
	}
}
