using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Helpers over any file system's directories and files.
    /// </summary>
    public static class DirectoryInfoHelper
    {
        /// <summary>
        /// Whether a file named name lies directly in dir, compared by dir's own path rules.
        /// </summary>
        public static bool FileExists(IDirectoryInfo dir, string name)
        {
            if (dir.Exists)
            {
                foreach (IFileSystemInfo item in dir.GetContents(SearchContentOptions.IncludeFiles))
                {
                    if (dir.PathUtils.PathEqual(item.Name, name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the file; false instead of an exception when it cannot.
        /// </summary>
        public static bool SafeDelete(this IMutableFileInfo file)
        {
            try
            {
                if (file.Exists)
                {
                    file.Delete();
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("SafeDelete failed: " + file.FullName, ex);
                return false;
            }
        }
    }
}
