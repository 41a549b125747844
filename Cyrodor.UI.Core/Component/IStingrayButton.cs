/*
 * Clickable text element whose click action can also receive sender and event arguments.
 */
using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayButton : IStingrayClickable, IStingrayText
	{
		void SetClickAction(Action<object, EventArgs> clickActionWithArgs);
	}
}
