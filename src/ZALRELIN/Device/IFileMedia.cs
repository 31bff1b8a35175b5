/*
 * Base contract for file-backed device media: name, path, extension, MIME type, medium and
 * attributes. The file can be opened as a stream, or copied out or in as an async task.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileMedia : IBaseMedia, IRenamableTitledObject, IMobileItemSync
    {
        string FileName { get; }

        string Path { get; }

        string Extension { get; }

        string MimeType { get; }

        StoreMedium StoreMedium { get; }

        MediaAttributes Attributes { get; }

        Stream Open(FileStreamAccess mode, FileOptions options);

        IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState);

        IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState);
    }
}
