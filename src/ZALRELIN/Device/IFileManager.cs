/*
 * Device file access by path string. In IFileManager, transfers, moves or copies, thumbnails and
 * search run as async tasks that call a completion handler with the caller's user state. Delete,
 * rename, directory operations, existence and size checks return their result directly, and Open
 * returns a stream. IFileManager2 does not extend IFileManager; it exposes path utilities, the
 * drive list, and an editable listing of a path filtered by a search pattern.
 */
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileManager : IMobileResManager
    {
        IAsyncTask PutFile(string deviceFile, IFileProvider sourceStream, SyncCompletedHandler completed, object userState);

        IAsyncTask GetFile(string deviceFile, IFileConsumer destStream, SyncCompletedHandler completed, object userState);

        Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options);

        bool Delete(string path);

        bool Rename(string ExistingFileName, string newFileName);

        IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState);

        long FileSize(string path);

        bool CreateDirectory(string path);

        bool DeleteDirectory(string path, bool recursive);

        bool Exists(string path);

        IDeviceFileInfo GetFileInfo(string path);

        string GetFileMd5(string path);

        IDeviceFileInfo[] GetFiles(string path);

        IDeviceFileInfo[] GetDirectories(string path);

        IDeviceFileInfo[] GetFileAndDirectories(string path);

        bool IsDirectory(string path);

        IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, Size resolution, SyncCompletedHandler completed, object userState);

        /// <summary>
        /// Besides the completion callback, Search takes a handler that is called for each page of
        /// results.
        /// </summary>
        IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState);

        IDevicePath Path { get; }
    }

    public interface IFileManager2 : IMobileResManager
    {
        IFileSystemPathUtils PathUtils { get; }

        IDeviceDriveList Drives { get; }

        IDeviceFileInfoList GetContents(string path, string searchPattern);
    }
}
