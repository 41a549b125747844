/*
 * Fluent builder for a list view: each setter returns the builder so calls chain, and GetResult
 * returns the built IStingrayList. CreateListView takes the native container object.
 */
using Cyrodor.UI.Core.Utils;

namespace Cyrodor.UI.Core.Component.List
{
	public interface IRecyclingListBuilder
	{
		IRecyclingListBuilder AddSeparator();
		IRecyclingListBuilder CreateListView(object listContainer);

		IRecyclingListBuilder EnableOverScrolling(bool enabled);

		IStingrayList GetResult();

		IRecyclingListBuilder HideScrollBars();

		IRecyclingListBuilder SetAdapter(IListAdapter adapter);

		IRecyclingListBuilder SetBackgroundColor(BaseColor color);

		IRecyclingListBuilder SetClearBackground();

		IRecyclingListBuilder SetHorizontalPadding(int leftPadding, int rightPadding);

		IRecyclingListBuilder SetContentInset(int leftInset, int topInset, int rightInset, int bottomInset);
	}
}
