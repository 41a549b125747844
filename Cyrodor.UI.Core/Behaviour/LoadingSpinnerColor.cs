namespace Cyrodor.UI.Core.Behaviour
{
	/// <summary>
	/// Loading spinner color.
	/// </summary>
	public enum LoadingSpinnerColor
	{
		/// <summary>
		/// Light color spinner.
		/// </summary>
		Light,

		/// <summary>
		/// Dark color spinner.
		/// </summary>
		Dark,
	}
}
