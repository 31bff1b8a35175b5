using System;
using System.IO;
using System.Threading;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Deletes that report failure instead of throwing it.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Deletes the folder, trying up to tryCount times half a second apart. True when the folder
        /// is gone, also when it never existed.
        /// </summary>
        public static bool SafeDeleteDirectory(string path, bool recursive, int tryCount)
        {
            for (int i = 0; i < tryCount; i++)
            {
                if (i > 0)
                    Thread.Sleep(500);
                try
                {
                    if (Directory.Exists(path))
                        Directory.Delete(path, recursive);
                    return true;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Loger.WriteLine("SafeDeleteDirectory failed: " + path, ex);
                }
            }
            return false;
        }

        /// <summary>
        /// True when the file is gone, also when it never existed.
        /// </summary>
        public static bool SafeDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Loger.WriteLine("SafeDeleteFile failed: " + path, ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the creation time of the file the stream is open on.
        /// </summary>
        public static void SetCreationTime(this FileStream stream, DateTime time)
        {
            File.SetCreationTime(stream.Name, time);
        }
    }
}
