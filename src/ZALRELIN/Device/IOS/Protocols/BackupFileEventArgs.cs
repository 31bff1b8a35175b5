/*
 * Event data for a single file met during a backup, which a handler can inspect and adjust. The
 * file's identity is kept in one BackupedFileInfo. The output name and the file info are written
 * back into that same object, so a change made through these args also shows through
 * BackupFileInfo. UseFile and Skip are two views of the one useFile flag.
 */
namespace ZALRELIN.Device.IOS.Protocols
{
    using ZALRELIN.Common;

    public class BackupFileEventArgs : CancelableEventArgs
    {
        private BackupedFileInfo fileInfo;

        private BackupFileType fileType;

        private bool useFile;

        private BackupFileMatchType matchType;

        /// <summary>
        /// Shorthand constructor: the file type is Unknown and no file info is attached.
        /// </summary>
        public BackupFileEventArgs(string fileId, string fileName, string backupFileName, string outFileName)
            : this(fileId, fileName, backupFileName, outFileName, BackupFileType.Unknown, null)
        {
        }

        /// <summary>
        /// Wraps the four names and the optional file info into a new BackupedFileInfo owned by
        /// this instance.
        /// </summary>
        public BackupFileEventArgs(string fileId, string fileName, string backupFileName, string outFileName, BackupFileType fileType, IMutableFileInfo fileInfo)
        {
            this.fileInfo = new BackupedFileInfo(fileId, fileName, backupFileName, outFileName, fileInfo);
            this.fileType = fileType;
        }

        /// <summary>
        /// Wraps an existing BackupedFileInfo rather than copying it, so setters below change the
        /// caller's object as well.
        /// </summary>
        public BackupFileEventArgs(BackupedFileInfo fileInfo, BackupFileType fileType)
        {
            this.fileInfo = fileInfo;
            this.FileType = fileType;
        }

        public string FileID
        {
            get { return fileInfo.FileId; }
        }

        public string BackupFileName
        {
            get { return fileInfo.BackupFileName; }
        }

        public string FileName
        {
            get { return fileInfo.FileName; }
        }

        public string Extension
        {
            get { return fileInfo.Extension; }
        }

        /// <summary>
        /// The setter writes into the shared BackupedFileInfo rather than into a field of these
        /// args.
        /// </summary>
        public string OutFileName
        {
            get { return fileInfo.OutFileName; }
            set { fileInfo.OutFileName = value; }
        }

        public BackupFileType FileType
        {
            get { return fileType; }
            set { fileType = value; }
        }

        public BackupedFileInfo BackupFileInfo
        {
            get { return fileInfo; }
        }

        /// <summary>
        /// Like OutFileName, this reads and writes the wrapped BackupedFileInfo.
        /// </summary>
        public IMutableFileInfo FileInfo
        {
            get { return fileInfo.FileInfo; }
            set { fileInfo.FileInfo = value; }
        }

        /// <summary>
        /// 使用此文件(强制备份)
        /// </summary>
        public bool UseFile
        {
            // useFile starts false, so a new instance reports UseFile false and Skip true until a
            // handler changes one of them.
            get { return useFile; }
            set
            {
                if (value != useFile)
                {
                    useFile = value;
                }
            }
        }

        /// <summary>
        /// Set  skip the backup file
        /// </summary>
        public bool Skip
        {
            // Skip is the negation of useFile, so setting Skip = true is the same as setting
            // UseFile = false.
            get { return !useFile; }
            set { useFile = !value; }
        }

        public BackupFileMatchType MatchType
        {
            // Holds whatever a handler assigns. Until one does, it keeps the enum's default value.
            get { return matchType; }
            set
            {
                if (value != matchType)
                {
                    matchType = value;
                }
            }
        }
    }
}
