/*
 * Selector view with title, background image and expand button; SetData fills it and attaches its
 * click action.
 */
using System;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayViewSelector : IStingrayDisposable
	{
		IStingrayAsyncImageView BackgroundImage { get; set; }

		IStingrayButton ExpandButton { get; set; }

		IStingrayText Title { get; set; }

		void SetData(string title, Uri imageUri, ICyrodorCache cache, Action onClickAction, string modelId);
	}
}
