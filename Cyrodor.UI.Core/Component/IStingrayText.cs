/*
 * Text element whose displayed string is read and written through TextValue.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayText : IStingrayUIElement, IStingrayDisposable
	{
		#region Properties

		string TextValue { get; set; }

		#endregion
	}
}
