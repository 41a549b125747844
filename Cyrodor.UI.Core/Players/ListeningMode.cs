/*
 * Listening modes an audio player can switch between: normal or Google Cast.
 */
namespace Cyrodor.UI.Core.Players
{
	public enum ListeningMode
	{
		Normal,
		GoogleCast
	}
}
