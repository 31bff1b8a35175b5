using System.Net;

namespace ZALRELIN.Utilities
{
    public static class HttpHelper
    {
        /// <summary>
        /// The text encoded for a URL query or form ("a b&amp;c" gives "a+b%26c"); null gives null.
        /// </summary>
        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text);
        }
    }
}
