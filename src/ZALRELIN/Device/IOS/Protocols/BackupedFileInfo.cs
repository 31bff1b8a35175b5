/*
 * Describes one file taken from a backup: its id, names, size and timestamp, plus an output name
 * that can be redirected away from the backup name. Redirected reports whether the two names
 * differ. Renaming the backup file moves the output name along only while the two names were still
 * equal.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class BackupedFileInfo
    {
        public BackupedFileInfo(string fileID, string fileName, string backupFileName, string outFileName, IMutableFileInfo fileInfo)
            : this(fileID, fileName, backupFileName, outFileName, -1, fileInfo)
        {

        }

        /// <summary>
        /// A negative length means size and last write time are read from fileInfo. With an
        /// explicit length, or with no fileInfo, the timestamp stays at construction time and a
        /// negative length is kept as given.
        /// </summary>
        public BackupedFileInfo(string fileID, string fileName, string backupFileName, string outFileName, long length, IMutableFileInfo fileInfo)
        {
            this.fileID = fileID;
            this.fileName = fileName;
            this.backupFileName = backupFileName;
            this.outFileName = outFileName;
            this.extension = UnixPath.GetExtensionWithoutDot(fileName);
            this.fileInfo = fileInfo;
            this.length = length;
            if (length < 0)
            {
                if (fileInfo != null)
                {
                    this.lastWriteTime = fileInfo.LastWriteTime;
                    this.length = fileInfo.Length;
                }
            }
        }

        private string fileID;
        private string fileName;
        private string backupFileName;
        private string outFileName;
        private string extension;
        private long length;
        /// <summary>
        /// Set before the constructor body runs, so it holds the construction time unless fileInfo
        /// supplies a value.
        /// </summary>
        private DateTime lastWriteTime = DateTime.Now;
        private IMutableFileInfo fileInfo;

        public string FileId
        {
            get
            {
                return this.fileID;
            }
        }

        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        public string BackupFileName
        {
            get
            {
                return this.backupFileName;
            }
            // If OutFileName equalled the old backup name, it takes the new one; a redirected
            // output name is kept.
            set
            {
                var oldFile = backupFileName;
                this.backupFileName = value;
                if (this.outFileName == oldFile)
                {
                    this.outFileName = value;
                }
            }
        }

        public string OutFileName
        {
            get
            {
                return this.outFileName;
            }
            set
            {
                this.outFileName = value;
            }
        }

        public string Extension
        {
            get
            {
                return this.extension;
            }
        }

        public bool Redirected
        {
            get
            {
                return this.outFileName != backupFileName;
            }
        }

        public long Length
        {
            get
            {

                return length;
            }
            set
            {
                length = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                return lastWriteTime;
            }
        }

        public IMutableFileInfo FileInfo
        {
            get
            {
                return this.fileInfo;
            }
            set
            {
                fileInfo = value;
            }
        }



    }
}
