using System;
using System.IO;
using System.Collections.Generic;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's folders of one kind of media: each folder under the card's media folders
    /// (roots: "DCIM", "Pictures"...) that holds files of the kind's extensions. The camera's
    /// folder is DCIM/Camera of the card.
    /// </summary>
    class MediaFolderList<T, TI> : DataItemList<T, TI>
        where T : MediaFolder, TI
        where TI : class
    {
        private readonly AndroidDevice device;
        private readonly string[] roots;
        private readonly string[] extensions;
        private readonly Func<string, MediaFolderCategory, T> create;

        public MediaFolderList(AndroidDevice device, string[] roots, string[] extensions, Func<string, MediaFolderCategory, T> create)
        {
            this.device = device;
            this.roots = roots;
            this.extensions = extensions;
            this.create = create;
            SyncState = SyncState.Initial;
        }

        public SyncState SyncState { get; internal set; }

        internal string CameraPath
        {
            get { return UnixPath.Combine(device.StorageInfos.Card.RootPath, "DCIM/Camera"); }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Loading;
            return AsyncTask.NewTask("Load", delegate(AsyncTask task)
            {
                Dictionary<string, T> found = new Dictionary<string, T>();
                foreach (string root in roots)
                {
                    MediaFolder.Walk(device, UnixPath.Combine(device.StorageInfos.Card.RootPath, root), extensions, delegate(IDeviceFileInfo file)
                    {
                        string path = UnixPath.GetDirectoryName(file.Path);
                        T folder;
                        if (!found.TryGetValue(path, out folder))
                            found[path] = folder = create(path, path == CameraPath ? MediaFolderCategory.Camera : MediaFolderCategory.Library);
                        folder.Load(file);
                    });
                }
                lock (SyncRoot)
                {
                    ListClear();
                    foreach (T folder in found.Values)
                    {
                        ListAdd(folder);
                        folder.AcceptChanges();
                    }
                    IncVersion();
                }
                SyncState = SyncState.Loaded;
                return true;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        public TI Find(string path)
        {
            lock (SyncRoot)
            {
                foreach (T folder in this)
                {
                    if (folder.Path == path)
                        return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// The card's DCIM/Camera, added (to be made on the phone) when it has no such folder.
        /// </summary>
        public TI CameraFolder
        {
            get { return Find(CameraPath) ?? Add(CameraPath, MediaFolderCategory.Camera); }
        }

        public TI Add(string path, MediaFolderCategory category)
        {
            T folder = create(path, category);
            Add(folder);
            return folder;
        }
    }
}
