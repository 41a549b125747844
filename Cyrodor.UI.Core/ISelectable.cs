/*
 * Selectable view model with title, image and id, consumed by view selectors.
 */
using System;

namespace Cyrodor.UI.Core
{
	public interface ISelectable : IViewModel
	{
		Uri ImageUri { get; }

		string ModelId { get; }
		
		string Title { get; }
	}
}
