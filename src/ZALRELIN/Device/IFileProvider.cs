using System;
using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A file to read from: a local file, a stream or a file on a device. Exists and Length are
    /// the file-info facets, so a file info that is also a provider has one of each.
    /// </summary>
    public interface IFileProvider : IFileSystemInfoExists, IFileSystemInfoLength, IDisposable
    {
        string GetFileName();

        string GetFileExtension();

        Stream OpenRead(FileOptions options = FileOptions.None);
    }
}
