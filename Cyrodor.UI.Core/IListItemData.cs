/*
 * Data for one list item: id, enabled flag, item type, primary action and the thread set it uses.
 */
using System;
using Cyrodor.Threading.Core;

namespace Cyrodor.UI.Core
{
	public interface IListItemData
	{
		#region Properties

		string Id { get; set; }

		bool IsEnabled { get; set; }

		int ItemType { get; set; }

		Action<object> PrimaryAction { get; set; }

		IThreads Threads { get; set; }

		#endregion

		#region Methods

		bool IsActionSet();

		void Release();

		#endregion
	}
}
