using System;

namespace ZenroVik.Android
{
	/// <summary>
	/// Lets through one click per Interval: a click is accepted only when at least Interval has
	/// passed since the last accepted one. Ignored clicks do not restart the wait.
	/// </summary>
	public class IntervalClickValidator
	{
		private DateTime lastAcceptedClick = DateTime.MinValue;

		public TimeSpan Interval { get; set; }

		/// <summary>
		/// True when the click is accepted, and then it becomes the last accepted click.
		/// </summary>
		public bool HasDelayElapsed()
		{
			var now = DateTime.UtcNow;
			if (now - lastAcceptedClick < Interval)
			{
				return false;
			}

			lastAcceptedClick = now;
			return true;
		}
	}
}
