/*
 * Clickable segmented control exposing its selected index and selecting a segment by index.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingraySegmentedControls : IStingrayClickable
	{
		int SelectedIndex { get; }

		void SelectSegment(int index);
	}
}
