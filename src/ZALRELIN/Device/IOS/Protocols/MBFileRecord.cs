using System;
using ZALRELIN.Common;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// One entry of a backup manifest (Manifest.db or Manifest.mbdb): a file, folder or link of a
    /// domain, its stat fields and, for files, the SHA-1 of its content. Key is the backup file id,
    /// the SHA-1 of "domain-path".
    /// </summary>
    public class MBFileRecord
    {
        /// <summary>
        /// The largest inode number met so far; new records number on from it.
        /// </summary>
        public static uint maxinode;

        public uint inode;
        public byte[] hashData;
        public bool propertiesIsNull;

        public string Key { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public MbdbFileType FileType { get; set; }
        public long FileLength { get; set; }
        public DateTime TimeCreated { get; set; }
        public DateTime TimeModified { get; set; }
        public DateTime TimeAccess { get; set; }
        public int GroupId { get; set; }
        public ushort Mode { get; set; }
        public uint UserId { get; set; }
        public MbdbProtectionClass ProtectionClass { get; set; }

        public string FileId
        {
            get { return this.Key; }
        }

        /// <summary>
        /// The content's SHA-1 as hex digits; null when the record has none.
        /// </summary>
        public string DataHash
        {
            get { return this.hashData == null ? null : this.hashData.ToHexString(); }
            set { this.hashData = string.IsNullOrEmpty(value) ? null : Convert.FromHexString(value); }
        }

        /// <summary>
        /// A file record owned by the mobile user, with the file's size and times; with needHash
        /// the content's SHA-1 too, when the file can be read.
        /// </summary>
        public static MBFileRecord CreateFile(IFileInfo file, string key, string domain, string path, bool needHash)
        {
            MBFileRecord record = New(key, domain, path, MbdbFileType.File, 0x81A4);
            record.UpdateFileInfo(file, needHash);
            return record;
        }

        /// <summary>
        /// A folder record; without dir its times are now.
        /// </summary>
        public static MBFileRecord CreateDir(IDirectoryInfo dir, string key, string domain, string path)
        {
            MBFileRecord record = New(key, domain, path, MbdbFileType.Folder, 0x41ED);
            record.TimeCreated = dir == null ? DateTime.Now : dir.CreationTime;
            record.TimeModified = dir == null ? record.TimeCreated : dir.LastWriteTime;
            record.TimeAccess = record.TimeModified;
            return record;
        }

        private static MBFileRecord New(string key, string domain, string path, MbdbFileType type, ushort mode)
        {
            MBFileRecord record = new MBFileRecord();
            record.Key = key;
            record.Domain = domain;
            record.Path = path;
            record.FileType = type;
            record.Mode = mode;
            record.UserId = 501;
            record.GroupId = 501;
            record.ProtectionClass = MbdbProtectionClass.Normal;
            record.inode = ++maxinode;
            return record;
        }

        public void UpdateFileInfo(IFileInfo file, bool needHash)
        {
            this.FileLength = file.Length;
            this.TimeCreated = file.CreationTime;
            this.TimeModified = file.LastWriteTime;
            this.TimeAccess = file.LastWriteTime;
            IFileProvider provider = file as IFileProvider;
            if (needHash && provider != null && provider.Exists)
            {
                this.hashData = provider.ComputeSHA1();
            }
        }

        /// <summary>
        /// The record as Manifest.db stores it in its "file" column: a keyed archive of an MBFile
        /// whose stat fields sit in one dictionary, beside its path and content digest.
        /// </summary>
        public byte[] GetProperties()
        {
            NSArray objects = new NSArray();
            objects.Add("$null");
            NSDictionary file = new NSDictionary();
            objects.Add(file);
            file.Add("LastModified", ToEpoch(this.TimeModified));
            file.Add("Birth", ToEpoch(this.TimeCreated));
            file.Add("LastStatusChange", ToEpoch(this.TimeAccess));
            file.Add("Size", this.FileLength);
            file.Add("InodeNumber", (long)this.inode);
            file.Add("GroupID", (long)this.GroupId);
            file.Add("UserID", (long)this.UserId);
            file.Add("Mode", (long)this.Mode);
            file.Add("ProtectionClass", (long)this.ProtectionClass);
            file.Add("Flags", 0L);
            file.Add("RelativePath", new NSUID(objects.Count));
            objects.Add(this.Path ?? string.Empty);
            if (this.FileType == MbdbFileType.File && this.hashData != null)
            {
                file.Add("Digest", new NSUID(objects.Count));
                objects.Add(this.hashData);
            }
            file.Add("$class", new NSUID(objects.Count));
            NSDictionary type = new NSDictionary();
            type.Add("$classname", "MBFile");
            type.Add("$classes", new NSArray(new object[] { "MBFile", "NSObject" }));
            objects.Add(type);

            NSDictionary top = new NSDictionary();
            top.Add("root", new NSUID(1));
            NSDictionary archive = new NSDictionary();
            archive.Add("$version", 100000L);
            archive.Add("$archiver", "NSKeyedArchiver");
            archive.Add("$top", top);
            archive.Add("$objects", objects);
            return new NSPropertyList(archive).GetBytes(NSPropertyListFormat.Binary);
        }

        private static long ToEpoch(DateTime time)
        {
            return time == default(DateTime) ? 0 : new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
