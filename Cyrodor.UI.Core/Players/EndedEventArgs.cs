using System;

namespace Cyrodor.UI.Core.Players
{
	/// <summary>
	/// Raised by IAudioPlayer.Ended when a song stops for good: played to its end, or failed.
	/// </summary>
	public class EndedEventArgs : EventArgs
	{
		public EndedEventArgs(bool isError, string songId)
		{
			IsError = isError;
			SongId = songId;
		}

		#region Properties

		/// <summary>
		/// True when the player failed, false when the song played to its end.
		/// </summary>
		public bool IsError { get; }

		public string SongId { get; }

		#endregion
	}
}
