using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A file of the phone. Its save writes what changed: a new file is made (empty, unless its
    /// content was put already), a renamed one is moved to its new name, a deleted one removed.
    /// </summary>
    class AndroidFileInfo2 : AndroidFileSystemInfo, IDeviceFileInfo2
    {
        public AndroidFileInfo2(FileManager2 owner, AndroidDirectoryInfo parent, string path)
            : base(owner, parent, path)
        {
            FileType = FileSystemType.File;
        }

        public long Length
        {
            get { return Record.length; }
            set { Record.length = value; }
        }

        IMutableDirectoryInfo IMutableFileInfo.Parent
        {
            get { return Parent; }
        }

        public IAsyncTask Get(IFileConsumer destination, SyncCompletedHandler completed, object userState)
        {
            return owner.GetFile(FullName, destination, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            Length = source.Length;
            return owner.PutFile(FullName, source, completed, userState);
        }

        public IAsyncTask MoveTo(string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            return owner.MoveFile(FullName, destFileName, copy, completed, userState);
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return owner.GetThumbnail(storage, FullName, resolution, completed, userState);
        }

        public Stream Create(FileOptions options = FileOptions.None)
        {
            return owner.Open(FullName, FileStreamAccess.CreateNew, options);
        }

        public void MoveTo(IMutableFileInfo destFile)
        {
            if (!owner.Rename(FullName, destFile.FullName))
                throw new IOException("Cannot move " + FullName + " to " + destFile.FullName);
        }

        public void CopyTo(IMutableFileInfo destFile, bool overwrite)
        {
            if (!overwrite && destFile.Exists)
                throw new IOException("The file exists: " + destFile.FullName);
            using (Stream input = OpenRead())
            using (Stream output = destFile.Create())
            {
                input.CopyTo(output);
            }
            destFile.Refresh();
        }

        public IFileProvider GetProvider()
        {
            return this;
        }

        public string GetFileName()
        {
            return Name;
        }

        public string GetFileExtension()
        {
            return UnixPath.GetExtension(Name);
        }

        public Stream OpenRead(FileOptions options = FileOptions.None)
        {
            return owner.Open(FullName, FileStreamAccess.Read, options);
        }

        public void Dispose()
        {
        }

        public override AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return AndroidFileSystemInfoList.SaveTask(this, delegate
            {
                switch (ItemState)
                {
                    case DataItemState.Added:
                        if (owner.Exists(FullName))
                            return true;
                        using (Create())
                            return true;
                    case DataItemState.Deleted:
                        return owner.Delete(FullName);
                    case DataItemState.Modified:
                        return OriginalRecord.fullName == FullName || owner.Rename(OriginalRecord.fullName, FullName);
                }
                return true;
            }, completed, userState);
        }
    }
}
