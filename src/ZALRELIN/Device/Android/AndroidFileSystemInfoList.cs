using System;
using System.IO;
using System.Text.RegularExpressions;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The files and folders of a phone's folder. Entries added, renamed or deleted here are
    /// written to the phone by Save, each by its own save.
    /// </summary>
    class AndroidFileSystemInfoList : DataItemList<AndroidFileSystemInfo, IDeviceFileSystemInfo>, IDeviceFileInfoList
    {
        private readonly FileManager2 owner;
        private readonly AndroidDirectoryInfo folder;

        public AndroidFileSystemInfoList(FileManager2 owner, AndroidDirectoryInfo folder)
        {
            this.owner = owner;
            this.folder = folder;
        }

        /// <summary>
        /// Reads the folder's entries whose names match searchPattern (all of them when it is
        /// null or empty); they count as unchanged.
        /// </summary>
        internal void Load(string searchPattern)
        {
            Regex match = string.IsNullOrEmpty(searchPattern) ? null
                : new Regex("^" + Regex.Escape(searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
            ListClear();
            foreach (IDeviceFileInfo info in owner.GetFileAndDirectories(folder.FullName))
            {
                if (match != null && !match.IsMatch(info.Name))
                    continue;
                AndroidFileSystemInfo item = info.IsFolder ? (AndroidFileSystemInfo)new AndroidDirectoryInfo(owner, folder, info.Path) : new AndroidFileInfo2(owner, folder, info.Path);
                item.CreationTime = info.CreationTime;
                item.LastWriteTime = info.LastWriteTime;
                item.IsReadOnly = (info.FileAttributes & FileAttribute.Write) != FileAttribute.Write;
                if (!info.IsFolder)
                    ((AndroidFileInfo2)item).Length = info.Length;
                ListAdd(item);
                item.AcceptChanges();
            }
            IncVersion();
        }

        public IDeviceFileInfo2 AddFile(string fileName)
        {
            AndroidFileInfo2 file = new AndroidFileInfo2(owner, folder, UnixPath.Combine(folder.FullName, fileName));
            Add(file);
            return file;
        }

        public IDeviceDirectoryInfo AddDirectory(string directoryName)
        {
            AndroidDirectoryInfo directory = new AndroidDirectoryInfo(owner, folder, UnixPath.Combine(folder.FullName, directoryName));
            Add(directory);
            return directory;
        }

        /// <summary>
        /// The phone's file service makes no links.
        /// </summary>
        public IDeviceFileSystemInfo AddLink(string name, string target, FileSystemType fileType, FileLinkType linkType)
        {
            throw new NotSupportedException();
        }

        public IDeviceFileSystemInfo Find(string path)
        {
            foreach (AndroidFileSystemInfo item in this)
            {
                if (owner.PathUtils.PathEqual(item.FullName, path))
                    return item;
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            MultiAsyncTask save = new MultiAsyncTask(allCompleted, userState);
            foreach (AndroidFileSystemInfo item in GetChanges())
                save.Add(item.GetSaveTask(itemCompleted, userState));
            save.Start();
            return save;
        }

        /// <summary>
        /// The save of one entry: write does it; when it succeeded the change is accepted.
        /// completed gets the outcome with the entry.
        /// </summary>
        internal static AsyncTask SaveTask(AndroidFileSystemInfo item, Func<bool> write, SyncItemCompletedHandler completed, object userState)
        {
            DataItemState state = item.ItemState;
            return AsyncTask.NewTask("Save " + item.FullName, delegate(AsyncTask task)
            {
                bool ok = write();
                if (ok)
                    item.AcceptChanges();
                if (completed != null)
                {
                    completed(item, new SyncItemCompletedEventArgs(userState, item, ok ? SyncResult.Success : SyncResult.Fail, 0, null,
                        state == DataItemState.Added ? SyncItemAction.Add : state == DataItemState.Deleted ? SyncItemAction.Remove : SyncItemAction.Saving));
                }
                return ok;
            }, null, userState);
        }
    }
}
