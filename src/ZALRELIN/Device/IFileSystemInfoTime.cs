using System;

namespace ZALRELIN.Device
{
    public interface IFileSystemInfoTime
    {
        DateTime CreationTime { get; set; }

        DateTime LastWriteTime { get; }
    }
}
