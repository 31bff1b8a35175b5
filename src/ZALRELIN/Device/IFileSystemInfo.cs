namespace ZALRELIN.Device
{
    /// <summary>
    /// A file, directory or link in a file system: the local disk, a backup folder or a phone.
    /// </summary>
    public interface IFileSystemInfo : IFileSystemInfoName, IFileSystemInfoTime, IFileSystemInfoExists, IFileSystemInfoDeletion
    {
        IDirectoryInfo Parent { get; }

        FileSystemType FileType { get; }

        IFileSystemPathUtils PathUtils { get; }

        /// <summary>
        /// Reads the entry's state again; until then Exists, Length and the times are cached.
        /// </summary>
        void Refresh();
    }
}
