using Android.Views;
using Cyrodor.UI.Core.Component;

namespace ZenroVik.Android
{
	/// <summary>
	/// Destroys a page's native view by taking it out of the view tree, so nothing refers to it
	/// any more.
	/// </summary>
	public class StingrayNativeViewAndroid : IViewNativeImpl
	{
		public void Destroy(object nativeView)
		{
			var view = nativeView as View;
			var parent = view?.Parent as ViewGroup;
			parent?.RemoveView(view);
		}
	}
}
