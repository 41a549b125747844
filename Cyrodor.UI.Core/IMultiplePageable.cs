/*
 * Model holding a read-only list of pageable sub-models.
 */
using System.ComponentModel;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core
{
	public interface IMultiplePageable : INotifyPropertyChanged
	{
		IReadOnlyStingrayList<IPageable> Pages { get; }
	}
}
