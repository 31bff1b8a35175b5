using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A directory on the local disk; paths given to its methods are relative to it (a rooted path
    /// stands for itself).
    /// </summary>
    public class MutableDirectoryInfo : IMutableDirectoryInfo, IDirectoryInfoDrive
    {
        private readonly DirectoryInfo info;

        public MutableDirectoryInfo(string path)
        {
            this.info = new DirectoryInfo(path);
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
            get { return FileSystemType.Directory; }
        }

        public IFileSystemPathUtils PathUtils
        {
            get { return LocalPathUtils.Instance; }
        }

        public bool IsVirtual
        {
            get { return false; }
        }

        public IDirectoryInfo Parent
        {
            get { return this.info.Parent == null ? null : new MutableDirectoryInfo(this.info.Parent.FullName); }
        }

        /// <summary>
        /// The drive that holds the directory: the one with the longest root that starts its path.
        /// </summary>
        public DriveInfo DriveInfo
        {
            get
            {
                DriveInfo result = null;
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string root = drive.RootDirectory.FullName;
                    if (this.FullName.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                        && (result == null || root.Length > result.RootDirectory.FullName.Length))
                    {
                        result = drive;
                    }
                }
                return result;
            }
        }

        public void Refresh()
        {
            this.info.Refresh();
        }

        public IMutableFileInfo GetFile(string path)
        {
            return new MutableFileInfo(Path.Combine(this.FullName, path));
        }

        public IMutableDirectoryInfo GetDirectory(string path)
        {
            return new MutableDirectoryInfo(Path.Combine(this.FullName, path));
        }

        /// <summary>
        /// File for a path where nothing is.
        /// </summary>
        public FileSystemType GetItemType(string path)
        {
            FileSystemInfo item = new FileInfo(Path.Combine(this.FullName, path));
            if (!item.Exists)
            {
                item = new DirectoryInfo(item.FullName);
            }
            if (item.Exists && item.LinkTarget != null)
            {
                return FileSystemType.Link;
            }
            return item is DirectoryInfo && item.Exists ? FileSystemType.Directory : FileSystemType.File;
        }

        public bool FileExists(string path)
        {
            return File.Exists(Path.Combine(this.FullName, path));
        }

        public void Create()
        {
            this.info.Create();
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(Path.Combine(this.FullName, path));
        }

        public void DeleteFile(string path)
        {
            File.Delete(Path.Combine(this.FullName, path));
        }

        public void Delete()
        {
            this.Delete(false);
        }

        /// <summary>
        /// Nothing happens when the directory does not exist.
        /// </summary>
        public void Delete(bool recursive)
        {
            if (Directory.Exists(this.FullName))
            {
                Directory.Delete(this.FullName, recursive);
            }
            this.info.Refresh();
        }

        public void MoveTo(IMutableDirectoryInfo destDir)
        {
            Directory.Move(this.FullName, destDir.FullName);
            destDir.Refresh();
        }

        public IEnumerable<IFileSystemInfo> GetContents(SearchContentOptions options)
        {
            List<IFileSystemInfo> items = new List<IFileSystemInfo>();
            if ((options & SearchContentOptions.IncludeDirectories) != 0)
            {
                foreach (string path in Directory.GetDirectories(this.FullName))
                {
                    items.Add(new MutableDirectoryInfo(path));
                }
            }
            if ((options & SearchContentOptions.IncludeFiles) != 0)
            {
                foreach (string path in Directory.GetFiles(this.FullName))
                {
                    items.Add(new MutableFileInfo(path));
                }
            }
            return items;
        }

        /// <summary>
        /// Deletes the directory; false instead of an exception when it cannot.
        /// </summary>
        public bool SafeDelete(bool recursive)
        {
            return ZALRELIN.Common.FileUtils.SafeDeleteDirectory(this.FullName, recursive, 1);
        }

        public override string ToString()
        {
            return this.FullName;
        }

        /// <summary>
        /// Paths of the local disk.
        /// </summary>
        internal sealed class LocalPathUtils : IFileSystemPathUtils
        {
            public static readonly LocalPathUtils Instance = new LocalPathUtils();

            public int MaxPathLength
            {
                get { return OperatingSystem.IsWindows() ? 260 : 4096; }
            }

            public string Combine(string path1, string path2)
            {
                return Path.Combine(path1, path2);
            }

            public string GetFileName(string path)
            {
                return Path.GetFileName(path);
            }

            public string GetDirectoryName(string path)
            {
                return Path.GetDirectoryName(path);
            }

            /// <summary>
            /// Either separator counts; a path not under parentName is returned as it is.
            /// </summary>
            public string GetSubDirectoryName(string parentName, string path)
            {
                if (string.IsNullOrEmpty(parentName) || path == null)
                {
                    return path;
                }
                string parent = parentName.TrimEnd('/', '\\');
                if (this.PathEqual(path.TrimEnd('/', '\\'), parent))
                {
                    return string.Empty;
                }
                if (path.Length > parent.Length && (path[parent.Length] == '/' || path[parent.Length] == '\\')
                    && this.PathEqual(path.Substring(0, parent.Length), parent))
                {
                    return path.Substring(parent.Length + 1);
                }
                return path;
            }

            public bool PathEqual(string path1, string path2)
            {
                return string.Equals(path1, path2, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            }
        }
    }
}
