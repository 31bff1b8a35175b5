using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Writes records into a backup's manifest: Manifest.db, or Manifest.mbdb in the form
    /// MbdbFileParser reads.
    /// </summary>
    public class MbdbFileRebuildTask : AsyncTask
    {
        private readonly IMutableFileInfo file;
        private readonly ICollection<MBFileRecord> records;
        private readonly bool clearOld;

        private MbdbFileRebuildTask(IMutableFileInfo file, ICollection<MBFileRecord> records, bool clearOld)
            : base("RebuildManifest", null, null)
        {
            this.file = file;
            this.records = records;
            this.clearOld = clearOld;
        }

        /// <summary>
        /// The task, not started. With clearOld the manifest holds only these records; otherwise
        /// they are added to the rows of Manifest.db (Manifest.mbdb is always written afresh).
        /// </summary>
        public static IAsyncTask GetRebuildTask(IMutableFileInfo file, ICollection<MBFileRecord> records, bool clearOld)
        {
            return new MbdbFileRebuildTask(file, records, clearOld);
        }

        protected override bool OnWork(object workUserState)
        {
            if (string.Equals(this.file.Name, BaseBackupTask.ManifestdbFileName, StringComparison.OrdinalIgnoreCase))
            {
                using (BackupManifestDB db = new BackupManifestDB(this.file.FullName))
                using (IDbTransaction transaction = db.BeginTransaction())
                {
                    if (this.clearOld)
                    {
                        db.Clear();
                    }
                    foreach (MBFileRecord record in this.records)
                    {
                        db.AddNode(record);
                    }
                    transaction.Commit();
                }
            }
            else
            {
                using (Stream stream = this.file.Create())
                {
                    stream.Write(MbdbFileParser.MbdbHeader, 0, MbdbFileParser.MbdbHeader.Length);
                    foreach (MBFileRecord record in this.records)
                    {
                        WriteRecord(stream, record);
                    }
                }
            }
            this.file.Refresh();
            return true;
        }

        private static void WriteRecord(Stream stream, MBFileRecord record)
        {
            WriteString(stream, Encoding.UTF8.GetBytes(record.Domain ?? string.Empty));
            WriteString(stream, Encoding.UTF8.GetBytes(record.Path ?? string.Empty));
            WriteString(stream, null);
            WriteString(stream, record.hashData);
            WriteString(stream, null);
            byte[] fields = new byte[40];
            BinaryPrimitives.WriteUInt16BigEndian(fields, record.Mode);
            BinaryPrimitives.WriteUInt64BigEndian(fields.AsSpan(2), record.inode);
            BinaryPrimitives.WriteUInt32BigEndian(fields.AsSpan(10), record.UserId);
            BinaryPrimitives.WriteUInt32BigEndian(fields.AsSpan(14), (uint)record.GroupId);
            BinaryPrimitives.WriteUInt32BigEndian(fields.AsSpan(18), ToEpoch(record.TimeModified));
            BinaryPrimitives.WriteUInt32BigEndian(fields.AsSpan(22), ToEpoch(record.TimeAccess));
            BinaryPrimitives.WriteUInt32BigEndian(fields.AsSpan(26), ToEpoch(record.TimeCreated));
            BinaryPrimitives.WriteUInt64BigEndian(fields.AsSpan(30), (ulong)record.FileLength);
            fields[38] = (byte)record.ProtectionClass;
            stream.Write(fields, 0, fields.Length);
        }

        private static void WriteString(Stream stream, byte[] value)
        {
            byte[] length = new byte[2];
            BinaryPrimitives.WriteUInt16BigEndian(length, value == null ? (ushort)0xFFFF : (ushort)value.Length);
            stream.Write(length, 0, 2);
            if (value != null)
            {
                stream.Write(value, 0, value.Length);
            }
        }

        private static uint ToEpoch(DateTime time)
        {
            return time == default(DateTime) ? 0 : (uint)new DateTimeOffset(time).ToUnixTimeSeconds();
        }
    }
}
