using System.Text;

namespace System.IO
{
    /// <summary>
    /// Path operations on the '/'-separated paths of a phone's file system, the same on every host
    /// OS. A null path gives null.
    /// </summary>
    public static class UnixPath
    {
        /// <summary>
        /// Joins the parts with single '/' separators, skipping null and empty parts. A part that
        /// starts with '/' discards the parts before it, as Path.Combine does.
        /// </summary>
        public static string Combine(params string[] paths)
        {
            string result = string.Empty;
            foreach (string path in paths)
            {
                if (string.IsNullOrEmpty(path))
                    continue;
                if (path[0] == '/' || result.Length == 0)
                    result = path;
                else
                    result = result.TrimEnd('/') + "/" + path;
            }
            return result;
        }

        /// <summary>
        /// The part before the last '/': "/a/b" gives "/a", "/a" gives "/", "b" gives "", and "/"
        /// or an empty path gives null.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path) || path == "/")
                return null;
            int index = path.LastIndexOf('/');
            if (index < 0)
                return string.Empty;
            string directory = path.Substring(0, index).TrimEnd('/');
            return directory.Length == 0 ? "/" : directory;
        }

        /// <summary>
        /// The part after the last '/'.
        /// </summary>
        public static string GetFileName(string path)
        {
            return path == null ? null : path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// The file name's extension with its dot (".jpg"), or "" when it has none.
        /// </summary>
        public static string GetExtension(string path)
        {
            if (path == null)
                return null;
            int index = ExtensionIndex(path);
            return index < 0 ? string.Empty : path.Substring(index);
        }

        /// <summary>
        /// The file name's extension without its dot ("jpg"), or "" when it has none.
        /// </summary>
        public static string GetExtensionWithoutDot(string path)
        {
            string extension = GetExtension(path);
            return extension == null ? null : extension.TrimStart('.');
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return RemoveExtension(GetFileName(path));
        }

        /// <summary>
        /// The path with its extension replaced by extension, given with or without its dot; a
        /// null or empty extension removes it. "a/b.HEIC" and "jpg" give "a/b.jpg".
        /// </summary>
        public static string ChangeExtension(string path, string extension)
        {
            return CombineExtension(RemoveExtension(path), extension);
        }

        /// <summary>
        /// The name with extension (given with or without its dot) added after a dot; a null or
        /// empty extension leaves the name as is.
        /// </summary>
        public static string CombineExtension(string name, string extension)
        {
            if (name == null || string.IsNullOrEmpty(extension))
                return name;
            return name + "." + extension.TrimStart('.');
        }

        /// <summary>
        /// Adds text to the end of the file name, before its extension: "a/IMG.JPG" and "_1" give
        /// "a/IMG_1.JPG".
        /// </summary>
        public static string AppendFileName(string path, string text)
        {
            return path == null ? null : RemoveExtension(path) + text + GetExtension(path);
        }

        /// <summary>
        /// Turns Windows separators ('\') into '/'.
        /// </summary>
        public static string ReplaceDirectorySeparatorChars(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        /// <summary>
        /// Replaces with '_' the characters a file name may not hold on a phone's or a PC's file
        /// system (control characters and \ : * ? " &lt; &gt; |); '/' stays, as the separator.
        /// </summary>
        public static string ReplaceFileNameInvalidChars(string path)
        {
            return Filter(path, '_');
        }

        /// <summary>
        /// Removes the characters that ReplaceFileNameInvalidChars replaces.
        /// </summary>
        public static string RemoveFileNameInvalidChars(string path)
        {
            return Filter(path, null);
        }

        static string Filter(string path, char? replacement)
        {
            if (path == null)
                return null;
            StringBuilder result = new StringBuilder(path.Length);
            foreach (char c in path)
            {
                if (c >= 32 && "\\:*?\"<>|".IndexOf(c) < 0)
                    result.Append(c);
                else if (replacement.HasValue)
                    result.Append(replacement.Value);
            }
            return result.ToString();
        }

        static int ExtensionIndex(string path)
        {
            int index = path.LastIndexOf('.');
            if (index <= path.LastIndexOf('/') || index == path.Length - 1)
                return -1;
            return index;
        }

        static string RemoveExtension(string path)
        {
            if (path == null)
                return null;
            int index = ExtensionIndex(path);
            return index < 0 ? path : path.Substring(0, index);
        }
    }
}
