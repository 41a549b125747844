namespace Cyrodor.UI.Core.Component.List
{
	public interface IArrowSelector : IAnimatedListSelector
	{
		#region Properties

		/// <summary>
		/// Animation duration, in seconds
		/// </summary>
		int AnimationDuration { get; set; }

		/// <summary>
		/// Get/Set the height of the arrow, in dip
		/// </summary>
		/// <value>The height of the arrow.</value>
		int ArrowHeight { get; set; }

		/// <summary>
		/// Get/Set the width of the arrow, in dip
		/// </summary>
		/// <value>The width of the arrow.</value>
		int ArrowWidth { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Channel values are passed separately as r, g, b and alpha.
		/// </summary>
		void SetArrowColor(int r, int g, int b, int a);

		#endregion
	}
}
