/*
 * Contract for a behaviour that owns a list view and exposes a callback run on each list update.
 */
using System;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour.ListBehaviour
{
	public interface IListBehaviour : IBehaviour
	{
		#region Properties

		IStingrayList ListView { get; }

		Action<IReadOnlyStingrayList<ICellModel>, IReadOnlyStingrayList<ICellModel>> UpdateListAction { get; set; }

		#endregion
	}
}
