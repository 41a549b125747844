/*
 * Image view that loads from a URI through an assignable cache. Overloads add a version, an option
 * to keep the current image while loading, and a callback on load.
 */
using System;
using MeldaVex.API.Cache;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayAsyncImageView : IStingrayVisibility, IStingrayDisposable
	{
		ICyrodorCache Cache { get; set; }

		void LoadImage(Uri uri);
		void LoadImage(Uri uri, bool keepImageWhileLoading);
		void LoadImage(Uri uri, int version);
		void LoadImage(Uri uri, Action aImageLoadedCallback);
		void LoadImage(Uri uri, int version, bool keepImageWhileLoading);
		void LoadImage(Uri uri, int version, bool keepImageWhileLoading, Action aImageLoadedCallback);
		void CancelDelegate();
	}
}
