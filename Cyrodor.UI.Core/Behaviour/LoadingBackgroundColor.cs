namespace Cyrodor.UI.Core.Behaviour
{
	/// <summary>
	/// Loading background color.
	/// </summary>
	public enum LoadingBackgroundColor
	{
		/// <summary>
		/// Transparent color.
		/// </summary>
		Transparent,

		/// <summary>
		/// Black with alpha color.
		/// </summary>
		BlackWithAlpha,

		/// <summary>
		/// White with full opacity.
		/// </summary>
		WhiteOpaque,
	}
}
