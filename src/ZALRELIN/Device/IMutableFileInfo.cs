using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A file that can be written, moved and deleted; it is also a provider of its own content.
    /// </summary>
    public interface IMutableFileInfo : IFileInfo, IFileProvider
    {
        new IMutableDirectoryInfo Parent { get; }

        /// <summary>
        /// Creates the file, or empties it when it exists, and returns a stream to write it.
        /// </summary>
        Stream Create(FileOptions options = FileOptions.None);

        void MoveTo(IMutableFileInfo destFile);

        IFileProvider GetProvider();
    }
}
