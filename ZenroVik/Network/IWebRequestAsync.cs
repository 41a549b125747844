using System;
using System.ComponentModel;

namespace ZenroVik.Network
{
	/// <summary>
	/// Downloads in the background and tells the outcome through events. Each call ends with
	/// exactly one completed or failed event.
	/// </summary>
	public interface IWebRequestAsync
	{
		/// <summary>
		/// Raised once per DownloadData call: a DownloadDataCompletedEventArgs on success, the
		/// error otherwise.
		/// </summary>
		event EventHandler<AsyncCompletedEventArgs> DownloadDataCompleted;

		/// <summary>
		/// Raised while DownloadData receives data.
		/// </summary>
		event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

		/// <summary>
		/// Raised when DownloadString got the text.
		/// </summary>
		event EventHandler<DownloadStringCompletedEventArgs> DownloadStringCompleted;

		/// <summary>
		/// Raised when DownloadString could not get the text.
		/// </summary>
		event EventHandler<AsyncCompletedEventArgs> DownloadStringFailed;

		void DownloadData(Uri uri);

		void DownloadString(Uri uri);
	}
}
