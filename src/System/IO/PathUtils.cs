using System.Text;

namespace System.IO
{
    /// <summary>
    /// Path helpers for the local file system.
    /// </summary>
    public static class PathUtils
    {
        /// <summary>
        /// Path.Combine over the parts that are not null or empty.
        /// </summary>
        public static string Combine(params string[] paths)
        {
            return Path.Combine(Array.FindAll(paths, path => !string.IsNullOrEmpty(path)));
        }

        /// <summary>
        /// The extension without its dot ("jpg"), or "" when there is none.
        /// </summary>
        public static string GetExtensionWithoutDot(string path)
        {
            string extension = Path.GetExtension(path);
            return extension == null ? null : extension.TrimStart('.');
        }

        public static string ReplaceFileNameInvalidChars(string fileName)
        {
            return ReplaceFileNameInvalidChars(fileName, '_');
        }

        /// <summary>
        /// Replaces with replacement the characters a file name may not hold on Windows, so a name
        /// is valid on any host and phone: control characters and \ / : * ? " &lt; &gt; |.
        /// </summary>
        public static string ReplaceFileNameInvalidChars(string fileName, char replacement)
        {
            if (fileName == null)
                return null;
            StringBuilder result = new StringBuilder(fileName);
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] < 32 || "\\/:*?\"<>|".IndexOf(result[i]) >= 0)
                    result[i] = replacement;
            }
            return result.ToString();
        }
    }
}
