using System.Globalization;

namespace ZALRELIN
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text in lower case (invariant culture); null gives null.
        /// </summary>
        public static string SafeToLower(this string text)
        {
            return text == null ? null : text.ToLower(CultureInfo.InvariantCulture);
        }
    }
}
