/*
 * Immutable progress report for a download; the percentage is stored as passed in and is not
 * derived here from the two byte counts.
 */
using System;

namespace ZenroVik.Network
{
	public class DownloadProgressChangedEventArgs : EventArgs
	{
		public long BytesReceived { get; private set; }

		public int ProgressPercentage { get; private set; }

		public long TotalBytesToReceive { get; private set; }

		public DownloadProgressChangedEventArgs (long bytesReceived, long totalBytesToReceive, int progressPercentage)
		{
			BytesReceived = bytesReceived;
			TotalBytesToReceive = totalBytesToReceive;
			ProgressPercentage = progressPercentage;
		}
	}
}
