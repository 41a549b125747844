/*
 * Model whose Views list feeds ViewSelectorBaseBehaviour, one selector per item.
 */
using System.ComponentModel;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core
{
	public interface IMultipleSelectable : INotifyPropertyChanged
	{
		#region Properties

		IReadOnlyStingrayList<ISelectable> Views { get; }

		#endregion
	}
}
