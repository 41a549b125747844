namespace Cyrodor.UI.Core.Component
{
	/// <summary>
	/// An element that holds native resources; Dispose releases them.
	/// </summary>
	public interface IStingrayDisposable
	{
		void Dispose();
	}
}
