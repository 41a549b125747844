/*
 * Horizontal pager base whose page add and remove steps do nothing, so base page switching only
 * pauses and resumes pages unless overridden.
 */
using System;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class PagerBaseHorizontalBehaviour : PagerBaseBehaviour
	{
		protected PagerBaseHorizontalBehaviour(IMultiplePageable model, Func<IPageable, StingrayPage> subViewCreationFunction) :
			base(model, subViewCreationFunction)
		{
		}

		protected override void AddPage(StingrayPage page)
		{
		}

		protected override void RemovePage(StingrayPage page)
		{
		}
	}
}
