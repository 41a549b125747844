/*
 * Looks up a page's model by its string id.
 */
namespace Cyrodor.UI.Core
{
	public interface IPagerActivity
	{
		#region Methods

		IPageable GetPageModel(string id);

		#endregion
	}
}
