/*
 * Loads browser history records from the backup into the owner's history list as a background
 * task. OnWork opens a reader chosen by the device's major version, adds one BrowserHistory per
 * record, and disposes the reader before returning.
 */
using System;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Base;


namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class BrowserHistoryDBParseTask : AsyncTask
    {
        BrowserHistoryManager owner;
        string dbPath;
        public BrowserHistoryDBParseTask(BrowserHistoryManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            return this.LoadBrowserHistoryDBInfo();
        }

        private bool LoadBrowserHistoryDBInfo()
        {
            bool isSuccess = false;
            // The reader is opened with needCheckCreateDB false, and the using block disposes it
            // before the result is returned, even when loading throws.
            using (IBrowserHistoryDB dbHelper = GetBrowserHistoryDB(dbPath, owner.Device.Version, false))
            {
                isSuccess = this.LoadBrowserHistories(dbHelper);
            }
            return isSuccess;
        }

        /// <summary>
        /// Major version 5 and above uses BrowserHistoryDB, earlier versions BrowserHistoryPList.
        /// This threshold must stay in step with GetLocalDBPath.
        /// </summary>
        public static IBrowserHistoryDB GetBrowserHistoryDB(string dbPath, Version iosVersion, bool needCheckCreateDB)
        {
            // For example, version 4.3 gets the plist reader, while 5.0 and later get the database
            // reader.
            if (iosVersion.Major >= 5)
            {
                return new BrowserHistoryDB(dbPath, iosVersion, needCheckCreateDB);
            }
            return new BrowserHistoryPList(dbPath, iosVersion, needCheckCreateDB);
        }

        private bool LoadBrowserHistories(IBrowserHistoryDB db)
        {
            foreach (BaseBrowserHistoryRecord record in db.GetItems())
            {
                // Records are appended without clearing the list first, so entries already present
                // stay.
                owner.Histories.ListAdd(new BrowserHistory(owner, record));
            }
            // Returns true once every record is added. A failure shows up only as an exception.
            return true;
        }
    }
}
