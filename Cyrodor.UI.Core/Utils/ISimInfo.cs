/*
 * Exposes the carrier name of the device's SIM card.
 */
namespace Cyrodor.UI.Core.Utils
{
    public interface ISimInfo
    {
		#region Properties

		string SimCarrier { get; }

		#endregion
    }
}
