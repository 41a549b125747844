/*
 * Fluent builder with fewer options whose GetResult returns a scaling list. Each setter returns
 * the builder so calls chain.
 */
namespace Cyrodor.UI.Core.Component.List
{
	public interface IRetainingListBuilder
	{
		#region Methods

		IRetainingListBuilder AddSeparator();

		IRetainingListBuilder CreateListView(object listContainer);

		IRetainingListBuilder EnableOverScrolling(bool enabled);

		IStingrayScalingList GetResult();

		IRetainingListBuilder HideScrollBars();

		IRetainingListBuilder SetAdapter(IListAdapter adapter);

		IRetainingListBuilder SetClearBackground();

		IRetainingListBuilder TopInset(int topInset);

		#endregion
	}
}
