/*
 * The two orientations a device can report: landscape or portrait.
 */
namespace Cyrodor.UI.Core
{
	public enum DeviceOrientation
	{
		Landscape,
		Portrait
	}
}
