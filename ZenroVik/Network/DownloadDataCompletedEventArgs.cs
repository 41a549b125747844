/*
 * Completion arguments for a byte download: the standard error, cancel and user-state values, plus
 * the received bytes returned by Result().
 */
using System;
using System.ComponentModel;

namespace ZenroVik.Network
{
	public class DownloadDataCompletedEventArgs : AsyncCompletedEventArgs
	{
		private readonly byte[] result;

		public DownloadDataCompletedEventArgs (Exception error, bool canceled, 
			object userState, byte[] data) : base (error, canceled, userState) 
		{
			this.result = data;
		}

		public byte[] Result()
		{
			return result;
		}
	}
}
