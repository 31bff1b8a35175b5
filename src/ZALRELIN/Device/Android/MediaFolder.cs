using System;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A folder of the phone's card that holds media files of one kind (the photos of one
    /// manager, the videos of another); its path is its id. A new folder is made on the phone when
    /// it is saved; its files are put one by one.
    /// </summary>
    abstract class MediaFolder : DataItem<MediaFolder.FolderRecord>, IMediaFolder, IMobileItemSync, IThumbnailMedia
    {
        protected MediaFolder(AndroidDevice device, string path, MediaFolderCategory category)
        {
            Device = device;
            Record.path = path;
            Record.title = UnixPath.GetFileName(path);
            Record.category = category;
        }

        public AndroidDevice Device { get; private set; }

        public object Id
        {
            get { return Record.path; }
        }

        public string Path
        {
            get { return Record.path; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.CanAll; }
        }

        public MediaFolderKind Kind
        {
            get { return MediaFolderKind.Normal; }
        }

        /// <summary>
        /// Each file under path (not in hidden folders) whose extension is one of extensions.
        /// </summary>
        internal static void Walk(AndroidDevice device, string path, string[] extensions, Action<IDeviceFileInfo> found)
        {
            foreach (IDeviceFileInfo entry in device.FileManager.GetFileAndDirectories(path))
            {
                if (entry.IsFolder && !entry.Name.StartsWith("."))
                    Walk(device, entry.Path, extensions, found);
                else if (!entry.IsFolder && Array.IndexOf(extensions, UnixPath.GetExtensionWithoutDot(entry.Name).ToLowerInvariant()) >= 0)
                    found(entry);
            }
        }

        /// <summary>
        /// Takes a file of the folder that the phone lists.
        /// </summary>
        internal abstract void Load(IDeviceFileInfo file);

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            bool ok = ItemState != DataItemState.Added || Device.FileManager.CreateDirectory(Path);
            if (ok)
                AcceptChanges();
            return new DummyAsyncTask(ok, completed, userState);
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        internal class FolderRecord : DataRecord
        {
            public string path;
            public string title;
            public MediaFolderCategory category;
        }
    }
}
