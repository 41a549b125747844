namespace Cyrodor.UI.Core.Utils
{
	public static class DeviceUtils
	{
		#region Properties

		/// <summary>
		/// When set, the controls publish their ElementId on the native view, where UI tests can
		/// find them.
		/// </summary>
		public static bool EnableTestId { get; set; }

		#endregion
	}
}
