using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Reads a backup's manifest into records keyed by file id: Manifest.db (iOS 10 and later)
    /// through BackupManifestDB, Manifest.mbdb (before) from its binary form.
    /// </summary>
    public class MbdbFileParser
    {
        internal static readonly byte[] MbdbHeader = new byte[] { (byte)'m', (byte)'b', (byte)'d', (byte)'b', 5, 0 };

        private readonly IMutableFileInfo file;
        private IDictionary<string, MBFileRecord> files;

        public MbdbFileParser(IMutableFileInfo file)
        {
            this.file = file;
        }

        /// <summary>
        /// The manifest of the backup in source that a device of this version writes; with
        /// forceMbdb the Manifest.mbdb whatever the version.
        /// </summary>
        public static IMutableFileInfo GetManifestFileInfo(AMDevice device, IMutableDirectoryInfo source, bool forceMbdb)
        {
            bool manifestDB = !forceMbdb && device.Info.ProductVersion.Major >= 10;
            return source.GetFile(manifestDB ? BaseBackupTask.ManifestdbFileName : BaseBackupTask.ManifestmbdbFileName);
        }

        /// <summary>
        /// Read once, on first use.
        /// </summary>
        public IDictionary<string, MBFileRecord> Files
        {
            get
            {
                if (this.files == null)
                {
                    if (string.Equals(this.file.Name, BaseBackupTask.ManifestdbFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        using (BackupManifestDB db = new BackupManifestDB(this.file.FullName))
                        {
                            this.files = db.Files;
                        }
                    }
                    else
                    {
                        this.files = this.ParseMbdb();
                    }
                }
                return this.files;
            }
        }

        /// <summary>
        /// After the "mbdb" header each record holds, big-endian: domain, path, link target,
        /// digest and key as length-prefixed strings (0xFFFF for none), mode, inode, user, group,
        /// modified, accessed and created times, size, protection class and named properties.
        /// </summary>
        private IDictionary<string, MBFileRecord> ParseMbdb()
        {
            Dictionary<string, MBFileRecord> result = new Dictionary<string, MBFileRecord>();
            byte[] data;
            using (Stream stream = this.file.OpenRead())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }
            if (data.Length < MbdbHeader.Length || Encoding.ASCII.GetString(data, 0, 4) != "mbdb")
            {
                throw new InvalidDataException("Not a Manifest.mbdb: " + this.file.FullName);
            }
            int pos = MbdbHeader.Length;
            while (pos < data.Length)
            {
                MBFileRecord record = new MBFileRecord();
                record.Domain = Encoding.UTF8.GetString(ReadString(data, ref pos) ?? new byte[0]);
                record.Path = Encoding.UTF8.GetString(ReadString(data, ref pos) ?? new byte[0]);
                ReadString(data, ref pos);
                record.hashData = ReadString(data, ref pos);
                ReadString(data, ref pos);
                record.Mode = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(pos));
                record.inode = (uint)BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(pos + 2));
                record.UserId = BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 10));
                record.GroupId = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 14));
                record.TimeModified = ZALRELIN.Common.DateTimeUtils.DateTimeFromEpoch(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 18)));
                record.TimeAccess = ZALRELIN.Common.DateTimeUtils.DateTimeFromEpoch(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 22)));
                record.TimeCreated = ZALRELIN.Common.DateTimeUtils.DateTimeFromEpoch(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(pos + 26)));
                record.FileLength = (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSpan(pos + 30));
                record.ProtectionClass = (MbdbProtectionClass)data[pos + 38];
                int properties = data[pos + 39];
                pos += 40;
                for (int i = 0; i < properties * 2; i++)
                {
                    ReadString(data, ref pos);
                }
                switch (record.Mode & 0xF000)
                {
                    case 0xA000:
                        record.FileType = MbdbFileType.Symlink;
                        break;
                    case 0x8000:
                        record.FileType = MbdbFileType.File;
                        break;
                    case 0x4000:
                        record.FileType = MbdbFileType.Folder;
                        break;
                }
                if (record.inode > MBFileRecord.maxinode)
                {
                    MBFileRecord.maxinode = record.inode;
                }
                record.Key = BackupService.GetBackupFileId(record.Domain, record.Path);
                result[record.Key] = record;
            }
            return result;
        }

        private static byte[] ReadString(byte[] data, ref int pos)
        {
            int length = BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(pos));
            pos += 2;
            if (length == 0xFFFF)
            {
                return null;
            }
            byte[] value = data.AsSpan(pos, length).ToArray();
            pos += length;
            return value;
        }
    }
}
