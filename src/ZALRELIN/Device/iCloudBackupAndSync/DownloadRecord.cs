using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The record of a backup's download, kept as DownloadRecord.json in the backup's folder: its
    /// download state, whether the download is whole (Composited) and when it was saved.
    /// </summary>
    class DownloadRecord
    {
        public const string FileName = "DownloadRecord.json";
        private readonly BackupFileInfo backupInfo;

        public DownloadRecord(BackupFileInfo backupInfo)
        {
            this.backupInfo = backupInfo;
        }

        public bool Composited { get; set; }

        public void Save()
        {
            JObject record = new JObject();
            record["DownloadState"] = backupInfo.DownloadState.ToString();
            record["Composited"] = Composited;
            record["Time"] = DateTime.Now;
            File.WriteAllText(Path.Combine(backupInfo.FilePath, FileName), record.ToString());
        }
    }
}
