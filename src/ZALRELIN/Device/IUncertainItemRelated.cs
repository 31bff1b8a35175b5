/*
 * Small mix-ins for media and items: async thumbnail get and set, a read-only title with a
 * read-write override, and added and modified times.
 */
using System;
using System.Drawing;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device
{
    public interface IThumbnailMedia
    {
        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);

        IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState);
    }

    public interface ITitledObject
    {
        string Title { get; }
    }

    public interface IRenamableTitledObject : ITitledObject
    {
        /// <summary>
        /// new hides ITitledObject.Title; one public read-write Title on a class satisfies both
        /// declarations.
        /// </summary>
        new string Title { get; set; }
    }

    public interface ITimeObject
    {
        DateTime AddedTime { get; }

        DateTime ModifiedTime { get; }
    }
}
