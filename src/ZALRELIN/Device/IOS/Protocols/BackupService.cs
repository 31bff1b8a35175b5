/*
 * Collects file and directory records for an iOS backup manifest and places the matching files in
 * the backup folder, so a rebuild task can then write the manifest from them. MbdbBuildTask keeps
 * one dictionary of MBFileRecord entries keyed by the id from BackupService.GetBackupFileId. Its
 * Add helpers copy or create the backing file first, then insert, update or drop the record
 * depending on whether that file exists. SetMbdbRecordProperties should run before records are
 * added, because its flag decides both the on-disk layout and which manifest file CreateMbdb
 * targets.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Tasks;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Configuration;
namespace ZALRELIN.Device.IOS.Protocols
{
    [System.Reflection.ObfuscationAttribute(Exclude = false)]
    public class BackupSearchRole
    {
        public string Domain;
        public string RelativePath;
        public string[] Extensions;
        public MbdbFileType SearchType;
        public BackupPathMatchType PathMatchType;
        public BackupPathMatchType DomainMatchType = BackupPathMatchType.Exact;

        /// <summary>
        /// Path-based search; DomainMatchType keeps its Exact default and PathMatchType stays at
        /// the enum's default value.
        /// </summary>
        public BackupSearchRole(string domain, MbdbFileType type, string relativePath, params string[] Extensions)
        {
            this.Domain = domain;
            this.SearchType = type;
            this.RelativePath = relativePath;
            this.Extensions = Extensions;
        }

        /// <summary>
        /// Domain-only search: SearchType is fixed to File and RelativePath stays null.
        /// </summary>
        public BackupSearchRole(string domain, BackupPathMatchType domainMatch, params string[] Extensions)
        {
            this.Domain = domain;
            this.DomainMatchType = domainMatch;

            this.SearchType = MbdbFileType.File;
            this.Extensions = Extensions;
        }

    }

    class MbdbBuildTask : AsyncTask
    {
        protected IMutableDirectoryInfo localsource;

        /// <summary>
        /// The constructor points this at the same directory as localsource, so both fields resolve
        /// backup files in one folder.
        /// </summary>
        protected IMutableDirectoryInfo storage;

        /// <summary>
        /// When true, long keys are stored in two-character subfolders and CreateMbdb writes
        /// Manifest.db instead of Manifest.mbdb.
        /// </summary>
        protected bool isManifestDB;

        protected Dictionary<string, MBFileRecord> files;

        public MbdbBuildTask(IMutableDirectoryInfo localsource, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.localsource = localsource;
            this.storage = localsource;

            files = new Dictionary<string, MBFileRecord>();

            files.Clear();
            isManifestDB = false;
        }

        protected override bool OnWork(object userState)
        {
            return base.OnWork(userState);
        }

        /// <summary>
        /// Targets Manifest.db whatever isManifestDB says, and passes every record collected so
        /// far.
        /// </summary>
        public IAsyncTask CreateNewMbdb()
        {
            var file = localsource.GetFile("Manifest.db");

            return MbdbFileRebuildTask.GetRebuildTask(file, files.Values, true);
        }
        protected IAsyncTask CreateMbdb()
        {
            var file = localsource.GetFile("Manifest.db");
            if (!isManifestDB)
            {
                file = localsource.GetFile("Manifest.mbdb");
            }

            return MbdbFileRebuildTask.GetRebuildTask(file, files.Values, true);
        }

        /// <summary>
        /// Takes the caller's dictionary by reference, so later Add calls edit that shared
        /// instance.
        /// </summary>
        protected void SetMbdbRecordProperties(bool biOS10, Dictionary<string, MBFileRecord> records)
        {
            isManifestDB = biOS10;
            this.files = records;
        }

        IMutableFileInfo GetBackupFileInfo(string key)
        {
            return storage.GetFile(GetBackupFilePath(key));
        }

        /// <summary>
        /// Absolute path of a backup file. If the flag is set and the key is longer than 20
        /// characters, the file goes into a subfolder named by the key's first two characters, so
        /// key "ab3f…" maps to storage/ab/ab3f…. Otherwise the file sits directly under storage.
        /// </summary>
        protected string GetLocalBackupFilePath(string key)
        {
            if (isManifestDB && !string.IsNullOrEmpty(key) && key.Length > 20)
            {
                return System.IO.PathUtils.Combine(storage.FullName, key.Substring(0, 2), key);
            }
            else
            {
                return System.IO.PathUtils.Combine(storage.FullName, key);
            }
        }

        /// <summary>
        /// Applies the same layout rule as GetLocalBackupFilePath, but the path is relative to
        /// storage for use with GetFile. Keys that don't match the rule come back unchanged.
        /// </summary>
        protected string GetBackupFilePath(string key)
        {
            if (isManifestDB)
            {
                if (!string.IsNullOrEmpty(key) && key.Length > 20)
                {
                    return storage.PathUtils.Combine(key.Substring(0, 2), key);
                }

            }

            return key;
        }



        /// <summary>
        /// Errors are logged and swallowed, and the file handle is returned either way, so callers
        /// must check Exists rather than assume the copy or create worked.
        /// </summary>
        protected IMutableFileInfo CopyLocalFileToBackup(string key, IFileInfo srcFile, bool bCreateNew = false)
        {
            IMutableFileInfo file = GetBackupFileInfo(key);
            try
            {
                if (srcFile.Exists)
                {
                    srcFile.CopyTo(file, true);
                    file.Refresh();
                }
                else if (bCreateNew)
                {
                    var createFile = file.Create();
                    createFile.Dispose();

                    file.Refresh();
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Copy file to backup Error: ", ex);
            }


            return file;
        }


        /// <summary>
        /// Adds a directory record for remotePath after recursing on its parent. domaindirs stops a
        /// parent from being walked twice; for "a/b/c" it adds "a/b" and recurses on it. The record
        /// for remotePath is added even when remotePath is empty.
        /// </summary>
        protected void AddDir(string domain, string remotePath, Dictionary<string, string> domaindirs)
        {
            try
            {
                if (!string.IsNullOrEmpty(remotePath))
                {
                    string parent = UnixPath.ReplaceDirectorySeparatorChars(UnixPath.GetDirectoryName(remotePath));

                    if (!domaindirs.ContainsKey(parent))
                    {
                        domaindirs.Add(parent, parent);
                        AddDir(domain, parent, domaindirs);
                    }
                }

                // The ushort cast selects the ushort overload. Existing records are left as they
                // are, so repeating a directory is harmless.
                AddDirRecord(domain, remotePath, null, MbdbProtectionClass.Normal, (ushort)0x41C0);

            }
            catch (Exception ex)
            {
                Loger.WriteLine("AddDir failed: ", ex);
            }
        }

        /// <summary>
        /// A missing source without bCreateNew is logged and skipped. Otherwise a new key gets a
        /// record built from the backup copy, an existing record is refreshed from it, and a record
        /// whose backup copy is still missing is removed.
        /// </summary>
        protected void AddFileRecord(string domain, string remotePath, IFileInfo fileInfo, MbdbProtectionClass protection, bool needHash, bool bCreateNew = false)
        {
            if (!fileInfo.Exists && !bCreateNew)
            {
                Loger.WriteLine("Mbdb node file is not exist: " + fileInfo.FullName, LogLevel.Error);
                return;
            }

            var key = BackupService.GetBackupFileId(domain, remotePath);

            var file = CopyLocalFileToBackup(key, fileInfo, bCreateNew);

            MBFileRecord record;
            if (!files.TryGetValue(key, out record))
            {
                if (file.Exists)
                {
                    record = MBFileRecord.CreateFile(file, key, domain, remotePath, needHash);
                    record.ProtectionClass = protection;
                    files.Add(key, record);
                }
            }
            else
            {
                if (file.Exists)
                {
                    record.UpdateFileInfo(file, needHash);
                    record.ProtectionClass = protection;
                }
                else
                {
                    files.Remove(key);
                }
            }
        }

        /// <summary>
        /// DataHash is replaced by the backup file's SHA-1 only when the record already has a
        /// non-empty hash. A new key is always added. For an existing key, only protection class
        /// and hash are copied onto the stored record, which is dropped if the file is missing.
        /// </summary>
        protected void AddFileRecord(MBFileRecord record, bool bCreateNew = false)
        {
            MBFileRecord oldrecord;
            byte[] sha = null;


            var file = localsource.GetFile(GetBackupFilePath(record.Key));
            if (file.Exists)
            {
                sha = file.GetProvider().ComputeSHA1();
            }
            else if (bCreateNew)
            {
                var create = file.Create();
                create.Dispose();
                file.Refresh();

                sha = file.GetProvider().ComputeSHA1();
            }

            if (!string.IsNullOrEmpty(record.DataHash))
            {
                record.DataHash = (sha).ToHexString();
            }

            if (!files.TryGetValue(record.Key, out oldrecord))
            {
                files.Add(record.Key, record);

            }
            else
            {
                oldrecord.ProtectionClass = record.ProtectionClass;
                oldrecord.DataHash = record.DataHash;

                if (!file.Exists)
                {
                    files.Remove(oldrecord.Key);
                }


            }
        }

        /// <summary>
        /// Builds or refreshes the record from the source fileInfo rather than the backup copy, and
        /// sets Mode on new records only. Returns null if the source is missing without bCreateNew,
        /// or if no record existed and no backup copy was made.
        /// </summary>
        protected MBFileRecord AddFileRecord(string domain, string remotePath, IFileInfo fileInfo, MbdbProtectionClass protection, bool needHash, uint mode, bool bCreateNew = false)
        {
            if (!fileInfo.Exists && !bCreateNew)
            {
                Loger.WriteLine("Mbdb node file is not exist: " + fileInfo.FullName, LogLevel.Error);
                return null;
            }

            var key = BackupService.GetBackupFileId(domain, remotePath);

            var file = CopyLocalFileToBackup(key, fileInfo, bCreateNew);

            MBFileRecord record;
            if (!files.TryGetValue(key, out record))
            {
                if (file.Exists)
                {
                    record = MBFileRecord.CreateFile(fileInfo, key, domain, remotePath, needHash);
                    record.ProtectionClass = protection;
                    record.Mode = (UInt16)mode;
                    files.Add(key, record);
                }
            }
            else
            {
                if (file.Exists)
                {
                    record.UpdateFileInfo(fileInfo, needHash);
                    record.ProtectionClass = protection;
                }
                else
                {
                    files.Remove(key);
                }
            }
            return record;
        }

        /// <summary>
        /// Inserts only when the key is absent; the uint mode is cut to 16 bits when stored.
        /// </summary>
        protected void AddDirRecord(string domain, string remotePath, IDirectoryInfo dirInfo, MbdbProtectionClass protection, uint mode = 0x41C0)
        {
            var key = BackupService.GetBackupFileId(domain, remotePath);
            MBFileRecord record;
            if (!files.TryGetValue(key, out record))
            {
                record = MBFileRecord.CreateDir(dirInfo, key, domain, remotePath);
                record.ProtectionClass = protection;

                record.Mode = (UInt16)mode;
                files.Add(key, record);
            }
        }

        protected void AddDirRecord(string domain, string remotePath, IDirectoryInfo dirInfo, MbdbProtectionClass protection, ushort mode)
        {
            var key = BackupService.GetBackupFileId(domain, remotePath);
            MBFileRecord record;
            if (!files.TryGetValue(key, out record))
            {
                record = MBFileRecord.CreateDir(dirInfo, key, domain, remotePath);
                record.ProtectionClass = protection;

                record.Mode = mode;
                files.Add(key, record);
            }
        }

        /// <summary>
        /// Registers a SQLite database plus its -shm and -wal files, each under the backup id of
        /// devpath plus that suffix. The backup copy at key is moved to a "_tmp" file, opened in
        /// WAL mode and copied back while still open. Companion files found next to the temp file
        /// are copied in, and missing ones are created empty so all three records exist. Nothing
        /// happens if the backup copy at key is absent.
        /// </summary>
        protected void AddSqliteRecord(string domain, string key, string devpath, bool bHash)
        {
            const string shmExt = "-shm";
            const string walext = "-wal";
            var shmdev = devpath + shmExt;
            var waldev = devpath + walext;

            var shmFid = BackupService.GetBackupFileId(domain, shmdev);
            var walFid = BackupService.GetBackupFileId(domain, waldev);




            var sqliteFile = localsource.GetFile(GetBackupFilePath(key));
            if (sqliteFile.Exists)
            {
                var tmpPath = sqliteFile.FullName + "_tmp";
                System.IO.File.Copy(sqliteFile.FullName, tmpPath, true);
                sqliteFile.Delete();

                using (SqliteHelper sqlite = new SqliteHelper(tmpPath, System.Data.SQLite.SQLiteJournalModeEnum.Wal))
                {
                    sqlite.Open();
                    this.localsource.Refresh();
                    this.localsource.GetFile(tmpPath).CopyTo(sqliteFile, true);
                    sqliteFile.Refresh();
                    AddFileRecord(domain, devpath, sqliteFile, MbdbProtectionClass.AfterFirstUnlock, bHash, 0x81A4u);

                    var tmpShmFile = tmpPath + shmExt;
                    var tmpWalFile = tmpPath + walext;

                    var shmOutFile = localsource.GetFile(GetBackupFilePath(shmFid));
                    if (System.IO.File.Exists(tmpShmFile))
                    {
                        this.localsource.GetFile(tmpShmFile).CopyTo(shmOutFile, true);
                    }
                    else
                    {
                        var create = shmOutFile.Create();
                        create.Dispose();
                    }
                    shmOutFile.Refresh();
                    AddFileRecord(domain, shmdev, shmOutFile, MbdbProtectionClass.AfterFirstUnlock, bHash, 0x81A4u);

                    var walOutFile = localsource.GetFile(GetBackupFilePath(walFid));
                    if (System.IO.File.Exists(tmpWalFile))
                    {
                        this.localsource.GetFile(tmpWalFile).CopyTo(walOutFile, true);
                    }
                    else
                    {
                        var create = walOutFile.Create();
                        create.Dispose();
                    }
                    walOutFile.Refresh();
                    AddFileRecord(domain, waldev, walOutFile, MbdbProtectionClass.AfterFirstUnlock, bHash, 0x81A4u);



                }

            }
        }

        /// <summary>
        /// Copies srcpath in only when no non-empty backup copy exists, then registers it without
        /// hashing. The parent directory is created first because the two-character subfolder may
        /// not exist yet.
        /// </summary>
        protected void AddRecord(string domain, string srcpath, string devpath)
        {
            string key = BackupService.GetBackupFileId(domain, devpath);
            var localPath = GetLocalBackupFilePath(key);

            var dir = Path.GetDirectoryName(localPath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var file = localsource.GetFile(GetBackupFilePath(key));
            if ((!file.Exists || file.Length <= 0))
            {
                File.Copy(srcpath, localPath, true);
                file.Refresh();
            }

            AddFileRecord(domain, devpath, file, MbdbProtectionClass.AfterFirstUnlock, false, 0x81A4u);
        }
    }
}
