namespace ZALRELIN.Device
{
    /// <summary>
    /// Path handling of one file system (Windows or Unix style).
    /// </summary>
    public interface IFileSystemPathUtils
    {
        int MaxPathLength { get; }

        string Combine(string path1, string path2);

        string GetFileName(string path);

        string GetDirectoryName(string path);

        /// <summary>
        /// Returns the part of path below the directory parentName; empty for parentName itself.
        /// </summary>
        string GetSubDirectoryName(string parentName, string path);

        bool PathEqual(string path1, string path2);
    }
}
