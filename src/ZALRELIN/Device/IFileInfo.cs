namespace ZALRELIN.Device
{
    /// <summary>
    /// A file; its Length comes only from IFileSystemInfoLength, which IFileProvider shares.
    /// </summary>
    public interface IFileInfo : IFileSystemInfo, IFileSystemInfoLength
    {
        /// <summary>
        /// Writes this file's content into destFile; an existing destFile is replaced only when
        /// overwrite is true.
        /// </summary>
        void CopyTo(IMutableFileInfo destFile, bool overwrite);
    }
}
