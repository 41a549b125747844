using Android.Views;

using Cyrodor.UI.Android.API.Service;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API.Service
{
	/// <summary>
	/// Frame service.
	/// </summary>
	public class FrameService : Cyrodor.UI.Android.API.Service.IFrameService
	{
		/// <summary>
		/// Gets the service.
		/// </summary>
		/// <value>The service.</value>
		public static IFrameService Service {
			get {
				// Looks up by IFrameService, so it returns only an instance registered through
				// AddToServiceLocator.
				return ServiceLocator.GetService<IFrameService>();
			}
		}

		/// <summary>
		/// Gets or sets the context menu.
		/// </summary>
		/// <value>The context menu.</value>
		public ViewGroup ContextMenu
		{
			// These view groups are plain holders. Nothing here creates or attaches them, so each
			// stays null until assigned.
			get;set;
		}

		/// <summary>
		/// Gets or sets the context menu container.
		/// </summary>
		/// <value>The context menu container.</value>
		public ViewGroup ContextMenuContainer
		{
			get;set;
		}

		/// <summary>
		/// Gets or sets the main view.
		/// </summary>
		/// <value>The main view.</value>
		public ViewGroup MainView
		{
			get;set;
		}

		/// <summary>
		/// Gets or sets the view container.
		/// </summary>
		/// <value>The view container.</value>
		public ViewGroup ViewContainer
		{
			get;set;
		}

		/// <summary>
		/// Gets or sets the extra view container.
		/// </summary>
		/// <value>The extra view container.</value>
		public ViewGroup ExtraViewContainer
		{
			get;set;

		}

		/// <summary>
		/// Adds to service locator.
		/// </summary>
		public void AddToServiceLocator()
		{
			// Registered under IFrameService, the key Service reads.
			ServiceLocator.SetService(typeof(IFrameService), this);
		}

	}
}
