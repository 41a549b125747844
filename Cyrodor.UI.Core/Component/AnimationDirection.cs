/*
 * Transition directions, such as the one SetRoot takes, with None as an option.
 */
namespace Cyrodor.UI.Core.Component
{
	public enum AnimationDirection
	{
		None,
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom
	};
}
