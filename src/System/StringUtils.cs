using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// String helpers that take null: a null input gives null back.
    /// </summary>
    public static class StringUtils
    {
        public static string SafeTrim(this string text)
        {
            return text == null ? null : text.Trim();
        }

        /// <summary>
        /// The text with its first character in upper case: "samsung" gives "Samsung".
        /// </summary>
        public static string UpperFirstChar(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// The text without prefix when it starts with it (ordinal compare), else the text as is.
        /// </summary>
        public static string RemoveStart(string text, string prefix)
        {
            if (text != null && text.StartsWith(prefix, StringComparison.Ordinal))
                return text.Substring(prefix.Length);
            return text;
        }

        /// <summary>
        /// Replaces every match of the regular expression pattern, e.g. " +" for runs of spaces.
        /// </summary>
        public static string SafeReplace(string text, string pattern, string replacement)
        {
            return text == null ? null : Regex.Replace(text, pattern, replacement);
        }

        /// <summary>
        /// Replaces every occurrence of each of the strings, in turn.
        /// </summary>
        public static string SafeReplace(string text, string[] oldValues, string newValue)
        {
            if (text == null)
                return null;
            foreach (string oldValue in oldValues)
                text = text.Replace(oldValue, newValue);
            return text;
        }

        /// <summary>
        /// The first maxLength characters, followed by "..." when ellipsis is true and text was cut.
        /// </summary>
        public static string TrimLength(string text, int maxLength, bool ellipsis)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            return text.Substring(0, maxLength) + (ellipsis ? "..." : string.Empty);
        }

        /// <summary>
        /// The last maxLength characters, as a phone's serial number is shown, preceded by "..."
        /// when ellipsis is true and text was cut.
        /// </summary>
        public static string AndroidTrimLength(string text, int maxLength, bool ellipsis)
        {
            if (text == null || text.Length <= maxLength)
                return text;
            return (ellipsis ? "..." : string.Empty) + text.Substring(text.Length - maxLength);
        }
    }
}
