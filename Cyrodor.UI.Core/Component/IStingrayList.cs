/*
 * List view whose displayed cells are replaced from a read-only list of cell models.
 */
using Cyrodor.UI.Core.Component.List;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayList : IStingrayVisibility, IStingrayDisposable
	{
		void UpdateData(IReadOnlyStingrayList<ICellModel> value);
	}
}
