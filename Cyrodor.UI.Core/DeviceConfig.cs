namespace Cyrodor.UI.Core
{
	/// <summary>
	/// The screen as the platform reports it.
	/// </summary>
	public abstract class DeviceConfig
	{
		#region Properties

		public abstract DeviceOrientation Orientation { get; }

		public abstract int ScreenHeight { get; }

		public abstract int ScreenWidth { get; }

		#endregion
	}
}
