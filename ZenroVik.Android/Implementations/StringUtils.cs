using System.Globalization;

namespace ZenroVik.Android.Implementations
{
	/// <summary>
	/// Formats song times for the title page and the player timers.
	/// </summary>
	public static class StringUtils
	{
		/// <summary>
		/// Minutes and two-digit seconds, for example 118 gives "1:58" and 46 gives "0:46".
		/// </summary>
		public static string FormatSecondsToTimeFormat(int seconds)
		{
			return (seconds / 60).ToString(CultureInfo.InvariantCulture) + ":" + (seconds % 60).ToString("00", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The same for a number of seconds held as text; text that is not a whole number gives an
		/// empty string, which the title page shows as "-".
		/// </summary>
		public static string FormatSecondsToTimeFormat(string seconds)
		{
			int value;
			if (int.TryParse(seconds, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return FormatSecondsToTimeFormat(value);
			}

			return string.Empty;
		}
	}
}
