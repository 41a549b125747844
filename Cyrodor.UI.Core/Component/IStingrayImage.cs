/*
 * Image element that loads from a resource identified by an integer.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayImage
	{
		#region Methods

		void LoadImage(int resourceId);

		#endregion
	}
}
