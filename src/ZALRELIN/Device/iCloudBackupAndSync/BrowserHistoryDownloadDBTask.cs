/*
 * Finds the browser history database in the device's local backup and reports whether it can be
 * used. OnWork picks the path by the device's major version: the iOS 5 path for major version 5
 * and above, the other path below that. It stores the chosen path for BrowserHistoryDBPath and
 * succeeds only when the file exists and is not empty. BrowserHistoryLoadDBTask reads that path
 * after this task succeeds.
 */
using System;
using System.Data.SQLite;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BrowserHistoryDownloadDBTask : AsyncTask
    {
        private BrowserHistoryManager owner;
        private string browserHistoryDBPath;
        private SyncLoadKind loadKind;
        private DateTime parentTaskStartTime;
        public BrowserHistoryDownloadDBTask(BrowserHistoryManager owner, SyncLoadKind loadKind, DateTime parentTaskStartTime, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadKind = loadKind;
            this.parentTaskStartTime = parentTaskStartTime;
        }

        protected override bool OnWork(object workUserState)
        {
            // The path must be stored here, because BrowserHistoryDBPath stays null until OnWork
            // has run.
            this.browserHistoryDBPath = GetLocalDBPath(this.Owner.Device);
            System.IO.FileInfo browserHistoryDBPath = new System.IO.FileInfo(this.browserHistoryDBPath);
            // An empty file counts as a failure, so the load task skips the parse step.
            return browserHistoryDBPath.Exists && browserHistoryDBPath.Length > 0;
        }

        public static string GetLocalDBPath(iCloudBackupAndSyncDevice device)
        {
            string dbPath;
            if (device.Version.Major >= 5)
            {
                dbPath = device.BackupDirectoryInfo.BrowserHistoryDBFullPath_iOS5;
            }
            else
            {
                dbPath = device.BackupDirectoryInfo.BrowserHistoryDBFullPath;
            }
            return dbPath;
        }

        public BrowserHistoryManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        public string BrowserHistoryDBPath
        {
            get
            {
                return this.browserHistoryDBPath;
            }
        }
    }
}
