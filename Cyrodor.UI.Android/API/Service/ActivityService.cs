using Android.Support.V4.App;

using Cyrodor.UI.Android.API.Service;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API.Service
{
	/// <summary>
	/// Activity service.
	/// </summary>
	public class ActivityService : IActivityService
	{
		/// <summary>
		/// Gets the service.
		/// </summary>
		/// <value>The service.</value>
		public static IActivityService Service {
			get {
				// Resolves the instance registered under IActivityService. That is this object
				// only after AddToServiceLocator has run.
				return ServiceLocator.GetService<IActivityService>();
			}
		}

		/// <summary>
		/// Gets or sets the activity.
		/// </summary>
		/// <value>The activity.</value>
		public FragmentActivity Activity
		{
			get;
			set;
		}

		/// <summary>
		/// Adds to service locator.
		/// </summary>
		public void AddToServiceLocator()
		{
			// Registers under the interface type, which is the key Service looks up.
			ServiceLocator.SetService(typeof(IActivityService), this);
		}
	}
}
