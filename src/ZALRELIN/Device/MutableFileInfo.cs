using System;
using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A file on the local disk; it is its own content provider. Writing it makes its folder when
    /// that is missing.
    /// </summary>
    public class MutableFileInfo : IMutableFileInfo
    {
        private readonly FileInfo info;

        public MutableFileInfo(string path)
        {
            this.info = new FileInfo(path);
        }

        public string Name
        {
            get { return this.info.Name; }
        }

        public string FullName
        {
            get { return this.info.FullName; }
        }

        public bool Exists
        {
            get { return this.info.Exists; }
        }

        public long Length
        {
            get { return this.info.Exists ? this.info.Length : 0; }
        }

        public DateTime CreationTime
        {
            get { return this.info.CreationTime; }
            set { this.info.CreationTime = value; }
        }

        public DateTime LastWriteTime
        {
            get { return this.info.LastWriteTime; }
        }

        public FileSystemType FileType
        {
            get { return this.info.Exists && this.info.LinkTarget != null ? FileSystemType.Link : FileSystemType.File; }
        }

        public IFileSystemPathUtils PathUtils
        {
            get { return MutableDirectoryInfo.LocalPathUtils.Instance; }
        }

        public IMutableDirectoryInfo Parent
        {
            get { return new MutableDirectoryInfo(this.info.DirectoryName); }
        }

        IDirectoryInfo IFileSystemInfo.Parent
        {
            get { return this.Parent; }
        }

        public void Refresh()
        {
            this.info.Refresh();
        }

        public void Delete()
        {
            this.info.Delete();
            this.info.Refresh();
        }

        public Stream Create(FileOptions options = FileOptions.None)
        {
            Directory.CreateDirectory(this.info.DirectoryName);
            FileStream stream = new FileStream(this.FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, options);
            this.info.Refresh();
            return stream;
        }

        public Stream OpenRead(FileOptions options = FileOptions.None)
        {
            return new FileStream(this.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
        }

        public void MoveTo(IMutableFileInfo destFile)
        {
            File.Move(this.FullName, destFile.FullName);
            this.info.Refresh();
            destFile.Refresh();
        }

        public void CopyTo(IMutableFileInfo destFile, bool overwrite)
        {
            if (!overwrite && destFile.Exists)
            {
                throw new IOException("The file exists: " + destFile.FullName);
            }
            using (Stream input = this.OpenRead())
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
            return this.Name;
        }

        public string GetFileExtension()
        {
            return this.info.Extension;
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return this.FullName;
        }
    }
}
