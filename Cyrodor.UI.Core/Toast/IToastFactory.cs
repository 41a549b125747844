/*
 * Creates a toast from the given ToastSettings.
 */
namespace Cyrodor.UI.Core.Toast
{
	public interface IToastFactory
	{
		#region Methods
		IToast Create(ToastSettings setting);
		#endregion
	}
}
