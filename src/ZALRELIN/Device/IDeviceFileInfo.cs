/*
 * Device file system types. IDeviceFileInfo is a read-only record of name, path, size, attributes,
 * times and link data, returned by IFileManager queries. IDeviceFileInfo2 is an editable item that
 * copies its content out to a consumer, copies it in from a provider, moves or copies it, and
 * fetches thumbnails. Each of these runs as an async task with a completion handler and user
 * state. IDeviceFileInfoList is an editable listing that adds files, directories and links and
 * finds entries by path.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IDeviceFileInfo
    {
        string Name { get; }

        string Path { get; }

        long Length { get; }

        FileAttribute FileAttributes { get; }

        bool IsFolder { get; }

        DateTime CreationTime { get; }

        DateTime LastWriteTime { get; }

        string ShortCutPath { get; }

        bool HasChildFolder { get; }

        FileSystemType FileType { get; }
    }

    public interface IDeviceFileInfo2 : IDeviceFileSystemInfo, IMutableFileInfo
    {
        IAsyncTask Get(IFileConsumer destination, SyncCompletedHandler completed, object userState);

        IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState);

        IAsyncTask MoveTo(string destFileName, bool copy, SyncCompletedHandler completed, object userState);

        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);
    }

    public interface IDeviceFileInfoList : IMobileListSync, ICollection, IDataItemList
    {
        IDeviceFileInfo2 AddFile(string fileName);

        IDeviceDirectoryInfo AddDirectory(string directoryName);

        IDeviceFileSystemInfo AddLink(string name, string target, FileSystemType fileType, FileLinkType linkType);

        IDeviceFileSystemInfo Find(string path);

        bool Contains(IDeviceFileSystemInfo value);

        void Clear();

        bool Remove(IDeviceFileSystemInfo value);

        void RemoveAt(int index);

        new IDeviceFileSystemInfo this[int index] { get; }
    }

    /// <summary>
    /// Redeclares Name with a setter, so an entry can be renamed through this interface.
    /// </summary>
    public interface IDeviceFileSystemInfo : IDataItem, IFileSystemInfo, IMobileItemSync
    {
        new string Name { get; set; }
    }
}
