namespace Cyrodor.UI.Core.Component
{
	/// <summary>
	/// Interface defining visibility and enablement info and allows element to change it
	/// </summary>
	public interface IStingrayVisibility
	{
		#region Properties

		/// <summary>
		/// Enabled and visibility are separate: a view can be visible but disabled.
		/// </summary>
		bool Enabled { get; set; }

		Visibility VisibilityState { get; set; }

		#endregion
	}
}
