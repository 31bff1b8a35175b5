/*
 * A photo made of several stored files, each selected by IOSPhotoFileType. One Get overload writes
 * into a directory; the other writes one file type to a consumer. Open and GetFile return a stream
 * or a provider for one file type. IsLivePhoto and IsHeifPhoto are marked obsolete in favor of
 * PhotoState, so any use of them draws compiler warnings.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public interface IIOSPhoto
    {
        IAsyncTask Get(IMutableDirectoryInfo storage, SyncCompletedHandler completed, object userState);

        IAsyncTask Get(IFileConsumer storage, IOSPhotoFileType photoType, SyncCompletedHandler completed, object userState);

        Stream Open(IOSPhotoFileType photoType, FileStreamAccess mode, FileOptions options);

        IFileProvider GetFile(IOSPhotoFileType photoType);

        string LivePhotoName { get; }

        string LivePhotoPath { get; }

        string AdjustmentPath { get; }

        IOSPhotoStates PhotoState { get; }

        [System.Obsolete("Use PhotoState instead")]
        bool IsLivePhoto { get; }

        [System.Obsolete("Use PhotoState instead")]
        bool IsHeifPhoto { get; }

        string OriginalFileName { get; }

        string BurstId { get;}

        bool IsSyncData { get;}
    }
}
