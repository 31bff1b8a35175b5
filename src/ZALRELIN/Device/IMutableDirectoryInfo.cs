namespace ZALRELIN.Device
{
    /// <summary>
    /// A directory whose content can be changed. Paths given to its methods are relative to it.
    /// </summary>
    public interface IMutableDirectoryInfo : IDirectoryInfo
    {
        /// <summary>
        /// True when the directory is not on a real disk, so the disk's path length limit does
        /// not apply.
        /// </summary>
        bool IsVirtual { get; }

        IMutableFileInfo GetFile(string path);

        IMutableDirectoryInfo GetDirectory(string path);

        FileSystemType GetItemType(string path);

        bool FileExists(string path);

        void Create();

        void CreateDirectory(string path);

        void DeleteFile(string path);

        void Delete(bool recursive);

        void MoveTo(IMutableDirectoryInfo destDir);
    }
}
