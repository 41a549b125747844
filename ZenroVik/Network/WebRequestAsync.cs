using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Stingray.Logging.API;

namespace ZenroVik.Network
{
	/// <summary>
	/// IWebRequestAsync over HttpClient (GET). The events are raised on the thread pool thread
	/// that finishes the request.
	/// </summary>
	public class WebRequestAsync : IWebRequestAsync
	{
		/// <summary>
		/// The log channel PackageUpdater sets the level of.
		/// </summary>
		private const string LOG_CHANNEL = "WebRequestAsyncAndroid";

		/// <summary>
		/// One client for every request, as HttpClient is meant to be used.
		/// </summary>
		private static readonly HttpClient httpClient = new HttpClient();

		public event EventHandler<AsyncCompletedEventArgs> DownloadDataCompleted;

		public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

		public event EventHandler<DownloadStringCompletedEventArgs> DownloadStringCompleted;

		public event EventHandler<AsyncCompletedEventArgs> DownloadStringFailed;

		public void DownloadData(Uri uri)
		{
			Task.Run(async () =>
			{
				byte[] data;
				try
				{
					data = await GetData(uri);
				}
				catch (Exception exception)
				{
					Logs.Debug("DownloadData failed for " + uri + " : " + exception.Message, LOG_CHANNEL);
					OnDownloadDataCompleted(new DownloadDataCompletedEventArgs(exception, false, null, null));
					return;
				}
				OnDownloadDataCompleted(new DownloadDataCompletedEventArgs(null, false, null, data));
			});
		}

		public void DownloadString(Uri uri)
		{
			Task.Run(async () =>
			{
				string result;
				try
				{
					result = await httpClient.GetStringAsync(uri);
				}
				catch (Exception exception)
				{
					Logs.Debug("DownloadString failed for " + uri + " : " + exception.Message, LOG_CHANNEL);
					if (DownloadStringFailed != null)
						DownloadStringFailed.Invoke(this, new AsyncCompletedEventArgs(exception, false, null));
					return;
				}
				if (DownloadStringCompleted != null)
					DownloadStringCompleted.Invoke(this, new DownloadStringCompletedEventArgs(null, false, null, result));
			});
		}

		/// <summary>
		/// Reads the body in chunks, telling the progress after each; a status other than success
		/// throws.
		/// </summary>
		private async Task<byte[]> GetData(Uri uri)
		{
			using (HttpResponseMessage response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
			{
				response.EnsureSuccessStatusCode();
				// -1 when the server does not give the length; the percentage then stays 0.
				long totalBytes = response.Content.Headers.ContentLength ?? -1;
				using (Stream input = await response.Content.ReadAsStreamAsync())
				using (MemoryStream output = new MemoryStream())
				{
					byte[] buffer = new byte[16384];
					int lengthRead;
					while ((lengthRead = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, lengthRead);
						if (DownloadProgressChanged != null)
						{
							int percentage = 0 < totalBytes ? (int) (output.Length * 100 / totalBytes) : 0;
							DownloadProgressChanged.Invoke(this, new DownloadProgressChangedEventArgs(output.Length, totalBytes, percentage));
						}
					}
					return output.ToArray();
				}
			}
		}

		private void OnDownloadDataCompleted(AsyncCompletedEventArgs args)
		{
			if (DownloadDataCompleted != null)
				DownloadDataCompleted.Invoke(this, args);
		}
	}
}
