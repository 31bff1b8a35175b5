using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDirectoryInfo : IFileSystemInfo
    {
        /// <summary>
        /// The files and/or directories directly in this directory.
        /// </summary>
        IEnumerable<IFileSystemInfo> GetContents(SearchContentOptions options);
    }
}
