using System;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The paths of a phone's file system: '/'-separated and case-sensitive (UnixPath).
    /// </summary>
    class UnixPathUtilsBase : IFileSystemPathUtils, IDevicePath
    {
        public static readonly UnixPathUtilsBase Instance = new UnixPathUtilsBase();

        public int MaxPathLength
        {
            get { return 4096; }
        }

        public char DirectorySeparatorChar
        {
            get { return '/'; }
        }

        /// <summary>
        /// path2 goes under path1 even when it starts with '/': a path of another root cut off
        /// from it ("/DCIM/Camera" of "/sdcard") is put under this one.
        /// </summary>
        public string Combine(string path1, string path2)
        {
            return string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2) ? UnixPath.Combine(path1, path2) : path1.TrimEnd('/') + "/" + path2.TrimStart('/');
        }

        public string GetFileName(string path)
        {
            return UnixPath.GetFileName(path);
        }

        public string GetDirectoryName(string path)
        {
            return UnixPath.GetDirectoryName(path);
        }

        public string GetSubDirectoryName(string parentName, string path)
        {
            string parent = parentName.TrimEnd('/');
            if (PathEqual(parent, path))
                return string.Empty;
            return path.StartsWith(parent + "/", StringComparison.Ordinal) ? path.Substring(parent.Length + 1).TrimEnd('/') : null;
        }

        /// <summary>
        /// Equal but for a '/' at the end.
        /// </summary>
        public bool PathEqual(string path1, string path2)
        {
            return string.Equals(Trim(path1), Trim(path2), StringComparison.Ordinal);
        }

        private static string Trim(string path)
        {
            return path == null || path == "/" ? path : path.TrimEnd('/');
        }
    }
}
