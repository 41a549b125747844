/*
 * Lifecycle state a view controller reports through its State property.
 */
namespace Cyrodor.UI.Core.Component
{
	public enum ControllerState
	{
		Paused,
		Resumed,
		Destroyed
	}
}
