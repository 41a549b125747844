/*
 * View model with an id and title, listed in IMultiplePageable.Pages.
 */
namespace Cyrodor.UI.Core
{
	public interface IPageable : IViewModel
	{
		string ModelId { get; }

		string Title { get; }
	}
}
