/*
 * Screen edge a toast is anchored to, set through IToast.Anchor.
 */
namespace Cyrodor.UI.Core.Toast
{
	public enum Anchor
	{
		Bottom,
		Top
	}
}
