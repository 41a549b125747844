/*
 * Web view that loads a URL or raw data and reports through a client object.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayWebView : IStingrayVisibility, IStingrayDisposable
	{
		#region Methods

		void LoadData(string data);

		void LoadUrl(string url);

		void SetWebViewClient(IStingrayWebViewClient webViewClient);

		#endregion
	}
}
