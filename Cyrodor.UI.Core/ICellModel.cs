/*
 * List item data with a property name and value pair and a secondary action.
 */
using System;
using System.ComponentModel;

namespace Cyrodor.UI.Core
{
	public interface ICellModel : IListItemData, INotifyPropertyChanged
	{
		#region Properties

		string PropertyName { get; }

		string PropertyValue { get; }

		Action<object> SecondaryAction { get; }

		#endregion
	}
}
