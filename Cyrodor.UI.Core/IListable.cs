/*
 * Model exposing a read-only item list and a text for an empty list.
 */
using System.ComponentModel;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core
{
	public interface IListable<TType> : INotifyPropertyChanged
	{
		string EmptyListItemText { get; }

		IReadOnlyStingrayList<TType> ItemList { get; }
	}
}
