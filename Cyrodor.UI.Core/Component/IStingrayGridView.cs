namespace Cyrodor.UI.Core.Component
{
	/// <summary>
	/// The native grid a GridBaseBehaviour drives.
	/// </summary>
	public interface IStingrayGridView
	{
	}
}
