using System.Collections.Generic;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A folder of the phone. Its save writes what changed: a new folder is made, a renamed one
    /// moved to its new name, a deleted one removed with all it holds.
    /// </summary>
    class AndroidDirectoryInfo : AndroidFileSystemInfo, IDeviceDirectoryInfo
    {
        private AndroidFileSystemInfoList contents;

        public AndroidDirectoryInfo(FileManager2 owner, AndroidDirectoryInfo parent, string path)
            : base(owner, parent, path)
        {
            FileType = FileSystemType.Folder;
        }

        /// <summary>
        /// What the folder holds, read from the phone when first asked.
        /// </summary>
        public IDeviceFileInfoList Contents
        {
            get
            {
                if (contents == null)
                    contents = GetContents(null);
                return contents;
            }
        }

        /// <summary>
        /// The files and folders in the folder now whose names match searchPattern ('*' any
        /// characters, '?' one); all of them when it is null or empty.
        /// </summary>
        public AndroidFileSystemInfoList GetContents(string searchPattern)
        {
            AndroidFileSystemInfoList list = new AndroidFileSystemInfoList(owner, this);
            list.Load(searchPattern);
            return list;
        }

        public IEnumerable<IFileSystemInfo> GetContents(SearchContentOptions options)
        {
            foreach (IFileSystemInfo item in GetContents((string)null))
            {
                if ((options & (item.FileType == FileSystemType.Directory ? SearchContentOptions.IncludeDirectories : SearchContentOptions.IncludeFiles)) != 0)
                    yield return item;
            }
        }

        public bool IsVirtual
        {
            get { return false; }
        }

        public IMutableFileInfo GetFile(string path)
        {
            AndroidFileInfo2 file = new AndroidFileInfo2(owner, this, PathUtils.Combine(FullName, path));
            file.Refresh();
            return file;
        }

        public IMutableDirectoryInfo GetDirectory(string path)
        {
            AndroidDirectoryInfo folder = new AndroidDirectoryInfo(owner, this, PathUtils.Combine(FullName, path));
            folder.Refresh();
            return folder;
        }

        /// <summary>
        /// A path that is not there counts as a file.
        /// </summary>
        public FileSystemType GetItemType(string path)
        {
            IDeviceFileInfo info = owner.GetFileInfo(PathUtils.Combine(FullName, path));
            return info != null ? info.FileType : FileSystemType.File;
        }

        public bool FileExists(string path)
        {
            IDeviceFileInfo info = owner.GetFileInfo(PathUtils.Combine(FullName, path));
            return info != null && !info.IsFolder;
        }

        public void Create()
        {
            owner.CreateDirectory(FullName);
        }

        public void CreateDirectory(string path)
        {
            owner.CreateDirectory(PathUtils.Combine(FullName, path));
        }

        public void DeleteFile(string path)
        {
            owner.Delete(PathUtils.Combine(FullName, path));
        }

        public void Delete(bool recursive)
        {
            owner.DeleteDirectory(FullName, recursive);
        }

        public void MoveTo(IMutableDirectoryInfo destDir)
        {
            owner.Rename(FullName, destDir.FullName);
        }

        public override AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return AndroidFileSystemInfoList.SaveTask(this, delegate
            {
                switch (ItemState)
                {
                    case DataItemState.Added:
                        return owner.CreateDirectory(FullName);
                    case DataItemState.Deleted:
                        return owner.DeleteDirectory(FullName, true);
                    case DataItemState.Modified:
                        return OriginalRecord.fullName == FullName || owner.Rename(OriginalRecord.fullName, FullName);
                }
                return true;
            }, completed, userState);
        }
    }
}
