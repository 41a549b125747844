/*
 * Vertical pager base that ignores the per-page and all-pages-created hooks of Reload, leaving
 * native view creation and page add/remove to subclasses.
 */
using System;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class PagerBaseVerticalBehaviour : PagerBaseBehaviour
	{
		protected PagerBaseVerticalBehaviour(IMultiplePageable model, Func<IPageable, StingrayPage> subViewCreationFunction) :
			base(model, subViewCreationFunction)
		{
		}

		protected override void OnSubPagesCreated()
		{
		}

		protected override void OnSubViewCreated(StingrayPage view, int index)
		{
		}
	}
}
