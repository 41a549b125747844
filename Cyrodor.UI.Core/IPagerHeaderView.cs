/*
 * Pager header: filled from a multi-page model, it tracks and sets the current page, follows a
 * scroll ratio, and raises PageChanged with the page number in PageChangedEventArgs.
 */
using System;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Core
{
	public class PageChangedEventArgs : EventArgs
	{
		#region Properties

		public int Page { get; set; }

		#endregion
	}

	public interface IPagerHeaderView : IStingrayDisposable
	{
		#region Properties

		bool AnimatePageIndicator { get; set; }

		int CurrentPage { get; set; }

		#endregion

		#region Events

		event EventHandler<PageChangedEventArgs> PageChanged;

		#endregion

		#region Methods

		void Scrolled(double scrollRatio);

		void SetData(IMultiplePageable pageable);

		#endregion
	}
}
