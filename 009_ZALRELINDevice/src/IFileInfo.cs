namespace ZALRELIN.Device
{
    /// <summary>
    /// A file; its Length comes only from IFileSystemInfoLength, which IFileProvider shares.
    /// </summary>
    public interface IFileInfo : IFileSystemInfo, IFileSystemInfoLength
    {
    }
}
