using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Which entries of a directory IDirectoryInfo.GetContents lists.
    /// </summary>
    [Flags]
    public enum SearchContentOptions
    {
        IncludeFiles = 1,
        IncludeDirectories = 2
    }
}
