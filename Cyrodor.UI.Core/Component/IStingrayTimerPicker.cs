/*
 * Time picker placed into a container; it reports the chosen TimeSpan through TimerSetDelegate.
 */
using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayTimerPicker : IStingrayVisibility, IStingrayDisposable
	{
		Action<TimeSpan> TimerSetDelegate { get; set; }

		void AddToParent(object container);

		void SetTitle(string title);

		void SetTime(TimeSpan timeSpan);
	}
}
