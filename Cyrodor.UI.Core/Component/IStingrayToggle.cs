/*
 * Clickable toggle with a checked state, a title and a description.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayToggle : IStingrayClickable
	{
		#region Properties

		bool Checked { get; set; }

		string DescriptionText { get; set; }

		string TitleText { get; set; }

		#endregion
	}
}
