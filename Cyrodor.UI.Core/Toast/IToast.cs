/*
 * Toast with anchor, duration and offset that can be shown or cancelled.
 */
namespace Cyrodor.UI.Core.Toast
{
	public interface IToast
	{
		#region Properties

		Anchor Anchor { get; set; }

		long Duration { get; set; }

		int Offset { get; set; }

		#endregion

		#region Methods

		void Cancel();
		void Show();

		#endregion
	}
}
