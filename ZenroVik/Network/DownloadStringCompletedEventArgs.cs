/*
 * Completion arguments for a text download, adding the downloaded string as Result to the standard
 * error, cancel and state values.
 */
using System;
using System.ComponentModel;

namespace ZenroVik.Network
{
	public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
	{
		public String Result { get; private set; }

		public DownloadStringCompletedEventArgs (Exception error, bool canceled, 
			object userState, String value) : base (error, canceled, userState) 
		{
			this.Result = value;
		}
	}
}
