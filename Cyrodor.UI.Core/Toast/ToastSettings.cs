namespace Cyrodor.UI.Core.Toast
{
	/// <summary>
	/// What a toast factory builds a toast from; each platform factory reads its own settings.
	/// </summary>
	public class ToastSettings
	{
	}
}
