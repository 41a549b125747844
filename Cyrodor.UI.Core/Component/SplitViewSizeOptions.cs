namespace Cyrodor.UI.Core.Component
{
	/// <summary>
	/// Defines the way the detail page should be sized.
	/// </summary>
	public enum SplitViewSizeOptions
	{
		/// <summary>
		/// Forces the detail page to have a fixed width.
		/// </summary>
		FixWidth,
		/// <summary>
		/// Forces the detail page to adapt its size to the main view, using the same visible ratio on both sides.
		/// </summary>
		Ratio
	}
}
