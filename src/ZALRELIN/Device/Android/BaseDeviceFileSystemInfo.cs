using System;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// A file or folder of a phone over its record: its path and what was last read of it.
    /// Renaming changes the name within its folder; the original record keeps where it was.
    /// </summary>
    abstract class BaseDeviceFileSystemInfo : DataItem<BaseDeviceFileSystemInfo.FileSystemInfoRecord>
    {
        protected BaseDeviceFileSystemInfo(string path)
        {
            Record.fullName = path;
            Record.name = UnixPath.GetFileName(path);
            Record.extension = UnixPath.GetExtensionWithoutDot(Record.name);
        }

        public string FullName
        {
            get { return Record.fullName; }
        }

        public string Name
        {
            get { return Record.name; }
            set
            {
                Record.name = value;
                Record.fullName = UnixPath.Combine(UnixPath.GetDirectoryName(Record.fullName), value);
                SetModified();
            }
        }

        public string Extension
        {
            get { return Record.extension; }
            set { Record.extension = value; }
        }

        public DateTime CreationTime
        {
            get { return Record.creationTime; }
            set { Record.creationTime = value; }
        }

        public DateTime LastWriteTime
        {
            get { return Record.lastWriteTime; }
            set { Record.lastWriteTime = value; }
        }

        public FileSystemType FileType
        {
            get { return Record.fileType; }
            set { Record.fileType = value; }
        }

        public bool IsReadOnly
        {
            get { return Record.isReadOnly; }
            set { Record.isReadOnly = value; }
        }

        /// <summary>
        /// Read from the phone (or saved to it) and not deleted since.
        /// </summary>
        public bool Exists
        {
            get { return OriginalRecord != null && ItemState != DataItemState.Deleted; }
        }

        public class FileSystemInfoRecord : DataRecord
        {
            public string fullName;
            public string name;
            public string extension;
            public DateTime creationTime;
            public DateTime lastWriteTime;
            public FileSystemType fileType;
            public bool isReadOnly;
            public long length;
        }
    }
}
