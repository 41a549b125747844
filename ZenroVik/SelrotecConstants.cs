/*
 * Holds the invariant date-time pattern used to serialize play dates.
 */
namespace ZenroVik
{
	/// <summary>
	/// Selrotec constants
	/// </summary>
	public class SelrotecConstants
    {
		public const string DATETIME_TO_STRING_ISO_FORMATTER = "yyyy-MM-ddTHH:mm:ss";
    }
}
