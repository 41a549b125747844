/*
 * Exposes a flag marking whether a view is in rotation.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayViewRotationDelegate
	{
		bool IsInRotation { get; set; }
	}
}
