/*
 * Upper-cases text one character at a time with the invariant culture, so the length never
 * changes: "straße" becomes "STRAßE".
 */
namespace Kml.Utilities
{
    public class StringUtils
    {
        public static string GermanToUpperCaseFix(string text)
        {
            char[] t = text.ToCharArray();

            for (int i = 0; i < text.Length; i++)
            {
                // German "ß" doesn't have a "big" variant.
                if (t[i] != 223)
                {
                    t[i] = char.ToUpperInvariant(t[i]);
                }
            }

            return new string(t);
        }
    }
}
