/*
 * Element with a settable Clickable flag and a replaceable click action.
 */
using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayClickable : IStingrayUIElement, IStingrayDisposable
	{
		bool Clickable { get; set; }

		void SetClickAction(Action clickAction);
	}
}
