/*
 * Editable text field with a hint, an element id and a callback run after its text changes.
 */
using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayEditText : IStingrayVisibility, IStingrayDisposable
	{
		#region Properties

		string ElementId { get; set; }

		string Hint { get; set; }

		string Text { get; set; }

		#endregion

		#region Re-parenting

		void SetAfterTextChanged(Action editAction);

		#endregion
	}
}
