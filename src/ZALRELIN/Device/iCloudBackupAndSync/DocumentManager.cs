/*
 * Loads the logged-in account's iCloud document records from a SQLite file under the download
 * folder and exposes them as a DocumentList. OnLoad clears the list under syncRoot and refills it
 * through LoadSqliteDocument. UpdatePhoto later fetches only rows whose RowID is not yet in
 * documentDic and appends them. Both methods share documentHelper: LoadSqliteDocument always makes
 * a new one, while UpdatePhoto makes one only when none exists. syncState moves from Syncing to
 * Synced or SyncError during a load, and Reset, MarkDirty and ClearAll set it directly.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using System.Data.SQLite;
using ZALRELIN.Common.Data;
using System.Diagnostics;


namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class DocumentManager : ReadSync, IDocumentManager
    {
        #region 成员变量

        /// <summary>
        /// Only the clear-and-reload in OnLoad takes this lock; UpdatePhoto adds to the same list
        /// and dictionary without it.
        /// </summary>
        private object syncRoot = new object();
        private iCloudBackupAndSyncDevice device;
        private DocumentList documentList;
        private SqliteHelper documentHelper;
        private const string selectDocumentSql = "select RowID, docwsid, dateCreated, typeZone, name, extension, dateModified, dateChanged, filesize, savepath from documents";
        /// <summary>
        /// Appended straight after the account id with no separator, so the database path is
        /// DownloadFolderPath + LoginAccountId + this text.
        /// </summary>
        private const string dbPath = @"//sync//WebSyncData.db";
        private const string dirPath = @"//sync//WebSyncMedia//Documents//";
        /// <summary>
        /// Keys are RowID as decimal text; UpdatePhoto joins them unquoted into a SQL NOT IN list,
        /// so every key must stay numeric.
        /// </summary>
        private Dictionary<string, Document> documentDic = new Dictionary<string, Document>();
        #endregion

        #region 构造及析构
        public DocumentManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
            this.documentList = new DocumentList(this);
        }

        /// <summary>
        /// Dispose(bool) has an empty body, so neither the finalizer nor Dispose releases anything.
        /// </summary>
        ~DocumentManager()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable成员

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {

        }
        #endregion



        #region 内部方法
        /// <summary>
        /// Only the list is cleared; documentDic keeps its keys, so UpdatePhoto still skips rows
        /// seen before the reset.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Uninitialized;
            this.documentList.ListClear();
        }

        internal void MarkDirty()
        {
            this.syncState = SyncState.Dirty;
        }
        #endregion

        #region 扫描加载
        /// <summary>
        /// Returns true even when loading fails; the failure shows only as SyncState.SyncError set
        /// by LoadSqliteDocument.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            this.syncState = SyncState.Syncing;

            lock (this.syncRoot)
            {
                this.documentList.Clear();
                LoadSqliteDocument();
            }
            return true;
        }

        public int LoadSqliteDocument()
        {
            string documentPath = iCloudBackupAndSyncManager.DownloadFolderPath;
            documentPath += iCloudBackupAndSyncManager.LoginAccountId;

            documentPath += dbPath;

            // Replaces any earlier helper, and UpdatePhoto reuses this instance afterwards.
            this.documentHelper = new SqliteHelper(documentPath);

            try
            {
                foreach (documentIcloud data in documentHelper.ExecuteDataList<documentIcloud>(selectDocumentSql))
                {
                    Document document = new Document(this, new Document.DocumentRecord(data));
                    this.documentList.Add(document);
                    // The indexer overwrites existing keys, so a second OnLoad over the same rows
                    // does not throw, unlike the Add in UpdatePhoto.
                    this.documentDic[data.RowID.ToString()] = document;
                }
                this.documentList.AcceptChanges();
                this.syncState = SyncState.Synced;
            }
            catch (Exception)
            {
                this.syncState = SyncState.SyncError;
                // Both the success and the failure path return 0, so callers must read syncState
                // to learn the outcome.
                return 0;
            }
            return 0;
        }

        public List<IIOSDocument> UpdatePhoto()
        {
            List<IIOSDocument> documents = null;
            Document document = null;
            string documentPath = iCloudBackupAndSyncManager.DownloadFolderPath;
            documentPath += iCloudBackupAndSyncManager.LoginAccountId;

            documentPath += dbPath;

            if (this.documentHelper == null)
            {
                this.documentHelper = new SqliteHelper(documentPath);
            }
            try
            {
                string where;
                // Rows loaded by LoadSqliteDocument or returned by this method are recorded in
                // documentDic, so while it is empty the query has no filter and returns every row.
                // With keys "3" and "7" the filter is " WHERE RowID NOT IN (3,7)".
                if (this.documentDic != null && this.documentDic.Count > 0)
                {
                    string[] keyArray = new string[this.documentDic.Keys.Count];
                    this.documentDic.Keys.CopyTo(keyArray, 0);
                    where = string.Format(" WHERE RowID NOT IN ({0})", string.Join(",", keyArray));
                }
                else
                {
                    where = "";
                }

                List<documentIcloud> list = this.documentHelper.ExecuteDataListWithNoCache<documentIcloud>(selectDocumentSql + where);

                // An empty result gives null, not an empty list, so callers must check for null.
                if (list == null || list.Count == 0)
                {
                    Trace.WriteLine("<iCloud_PM> photos null.");
                    return null;
                }
                documents = new List<IIOSDocument>();
                foreach (documentIcloud data in list)
                {
                    document = new Document(this, new Document.DocumentRecord(data));
                    this.documentList.Add(document);
                    documents.Add(document);
                    // Add throws on a RowID already present. The empty catch then swallows it, and
                    // the method returns the documents gathered so far; those are already in
                    // documentList but AcceptChanges has not run on them.
                    this.documentDic.Add(data.RowID.ToString(), document);
                }
                this.documentList.AcceptChanges();
            }
            catch (Exception)
            {

            }
            // The early return above handles an empty query, so documents is null here only when
            // an exception was thrown before the list was created.
            if (documents == null)
            {
                Trace.WriteLine("<iCloud_DocM> documents null end.");
            }
            else
            {
                Trace.WriteLine("<iCloud_DocM> documents " + documents.Count.ToString());
            }
            return documents;
        }

        #endregion

        #region ISync接口IDocumentManager

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Forwards with no per-item handler.
            return this.Save(callback, null, userState);
        }

        /// <summary>
        /// Neither handler is invoked and no task is returned.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allcompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        /// <summary>
        /// The completed callback is not invoked, and documentDic keeps its keys.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            documentList.Clear();
            this.syncState = SyncState.Uninitialized;
            return null;
        }

        public event DataItemCommitEventHandler ContentItemCommited;

        #endregion

        #region IMobileResManager

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Callers must not use this path; any call throws.
            throw new NotSupportedException();
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        private void OnContentItemCommited(DataItemCommitEventArgs e)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            DataItemCommitEventHandler handler = this.ContentItemCommited;
            if (handler != null)
                handler(this, e);
        }

        #region IMobileSync 成员
        public iCloudBackupAndSyncDevice Device
        {
            get { return this.device; }
        }
        #endregion

        #region IMobileReadSync 成员
        /// <summary>
        /// 支持的同步能力
        /// </summary>
        public MediaCapacitability Capacitabilities
        {
            // Flags are combined with |, so callers test each capability with a bitwise AND.
            get { return MediaCapacitability.Add | MediaCapacitability.Remove | MediaCapacitability.Update; }
        }
        #endregion

        #region IDocumentManager成员

        public DocumentList Documents
        {
            get { return this.documentList; }
        }

        /// <summary>
        /// The explicit interface implementation returns the same list instance as Documents, typed
        /// as IDocumentList.
        /// </summary>
        IDocumentList IDocumentManager.Documents
        {
            get { return this.documentList; }
        }

        public MobileResLoadWays LoadWays
        {
            get { return MobileResLoadWays.MediaDir; }
        }

        #endregion


        #region IMobileListSync 成员
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Packing | MobileSyncMethods.Pairing | MobileSyncMethods.Sqlite;
            }
        }


        public int DocumentsCount
        {
            // Reports 0 rather than throwing when the list is null.
            get { if (this.documentList != null) return this.documentList.Count; else return 0; }
        }

        #endregion
    }
}
