/*
 * Batches photo downloads into a folder next to the device backup, and keeps a small SQLite table
 * of finished downloads so a later run can reuse files that are still on disk. It also fills a
 * ReminderList from the reminders web service in two ways, with RemindersNewTask and
 * RemindersTask. Both reminder tasks reuse the base class OnWork for every HTTP request: before
 * each call they set baseUrl and the request parameters, and afterwards they read the parsed
 * jresponse. Each reminder task adds up ResponseContentLength from its successful responses and
 * stores the total in the owner's DBSize.
 */
namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using ZALRELIN.Common;
    using ZALRELIN.Net;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Text;
    using ZALRELIN.Common.Data;
    using System.Data.SQLite;
    using System.Data.Common;

    /// <summary>
    /// Holds a buffer of up to ten pending photos. Each flush of the buffer starts one
    /// MultiAsyncTask batch. The per-batch counters and preSaveDBinfoDict are reset at the start of
    /// every flush, so they describe only the most recent batch.
    /// </summary>
    internal class PhotoDownloadManager
    {
        //下载图片的缓冲区
        private List<Photo> downloadPhotos = new List<Photo>();
        //每10个Photo图片进行异步下载
        private const int uMaxLen = 10;
        //Photos的下载目录
        private string syncPhotoPath;
        //从数据读取已经下载图片的文件名和文件大小
        private Dictionary<string, string> downloadInfoDict = new Dictionary<string, string>();
        //异步下载图片，预保持数据库的记录
        private Dictionary<Photo, string> preSaveDBinfoDict = new Dictionary<Photo, string>();

        /// <summary>
        /// Counts photos found already on disk plus downloads that reported success in the current
        /// batch. The completion callbacks update it asynchronously, so its value depends on when
        /// it is read.
        /// </summary>
        private int uSuccessCount = 0;
        //任务数量
        private int taskCount = 0;
        //缓存下载图片的数据库
        private const string cacheDBName = "syncPhotos.db";
        /// <summary>
        /// Created lazily by PhotosSqliteHelper and released by CloseDB. After CloseDB, the next
        /// database access opens a new helper on the same file.
        /// </summary>
        protected SqliteHelper helper;
        public PhotoDownloadManager(PhotoManager photoManager)
        {
            // The directory must be computed first: loading the dictionary goes through
            // PhotosSqliteHelper, which builds the database path from syncPhotoPath.
            this.CreateDownloadDirectory(photoManager);
            this.LoadDownloadFileDictionary();
        }

        //加载已经下载图片的缓冲信息
        private void LoadDownloadFileDictionary()
        {
            // Any failure, such as an unreadable database, is only logged and leaves
            // downloadInfoDict empty or partly filled, so those photos are downloaded again.
            try
            {
                string sql = "select * from DownloadPhotos";
                DataTable dt = this.PhotosSqliteHelper.ExecuteDataTable(sql);
                if (dt != null)
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        string FileName = r.SafeGetStr("FileName");
                        string FingerPrint = r.SafeGetStr("FingerPrint");
                        long Size = r.SafeGetLong("Size");
                        string LocalPath = r.SafeGetStr("LocalPath");
                        // The key joins three values with underscores, for example FileName
                        // "a.jpg", FingerPrint "f1" and Size 200 give "a.jpg_f1_200".
                        // RealDownloadPhotos must build its key the same way. A later row with the
                        // same key overwrites the earlier LocalPath.
                        string FirstKey = string.Format("{0}_{1}_{2}", FileName, FingerPrint, Size);
                        this.downloadInfoDict[FirstKey] = LocalPath;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
        }

        /// <summary>
        /// Counts the rows by loading the whole table. It returns 0 when the query yields no table
        /// or throws.
        /// </summary>
        public long DownloadCount()
        {
            long count = 0;
            try
            {
                string sql = "select * from DownloadPhotos";
                DataTable dt = this.PhotosSqliteHelper.ExecuteDataTable(sql);
                if (dt != null)
                {
                    count = dt.Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            return count;
        }


        /// <summary>
        /// Nulls the field after disposing it, so PhotosSqliteHelper reopens the database on the
        /// next use instead of using a disposed helper.
        /// </summary>
        public void CloseDB()
        {
            if (this.helper != null)
            {
                this.helper.Dispose();
                this.helper = null;
            }
        }

        /// <summary>
        /// 计算下载的目录
        /// </summary>
        private void CreateDownloadDirectory(PhotoManager photoManager)
        {
            // Goes two directory levels up from the backup file path. For example, "/x/A/B/file"
            // gives "/x/A", so the photos folder becomes "/x/A/websync/Photos".
            string rootPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(photoManager.Device.BackupDirectoryInfo.FilePath)), "websync");
            syncPhotoPath = Path.Combine(rootPath, "Photos");
            try
            {
                //检查目录和创建目录
                if ((!Directory.Exists(syncPhotoPath)))
                {
                    //如果目录不存在，直接创建
                    if (Directory.CreateDirectory(syncPhotoPath).Exists)
                    {
                        Loger.Info("sync PhotosTask PhotoDownloadManager CreateDirectory:" + syncPhotoPath);
                    }
                }
            }
            catch (Exception er)
            {
                // syncPhotoPath stays set even if creation fails, so later database and download
                // calls still target that path.
                Loger.Error("sync PhotosTask PhotoDownloadManager Create path error:" + er.Message);
            }
        }

        /// <summary>
        /// 建立异步下载任务
        /// </summary>
        public MultiAsyncTask RealDownloadPhotos()
        {
            // Returns null when the buffer is empty. Otherwise every buffered photo gets exactly
            // one entry in the returned task: a completed dummy task if it is already on disk, or
            // a started HTTP download.
            MultiAsyncTask downloader = null;
            this.uSuccessCount = 0;
            this.taskCount = 0;
            // 清空数组
            preSaveDBinfoDict.Clear();
            if (this.downloadPhotos.Count > 0)
            {
                //异步回调事件 
                downloader = new MultiAsyncTask(new SyncCompletedHandler(DownloaderAllCompleted), null);
                foreach (Photo photo in downloadPhotos)
                {
                    bool isDownload = false;
                    // Must match the key format used by LoadDownloadFileDictionary, or cached
                    // files will never be recognised.
                    string FirstKey = string.Format("{0}_{1}_{2}", photo.FileName, photo.FingerPrint, photo.Size);
                    if (this.downloadInfoDict.ContainsKey(FirstKey))
                    {
                        string LocalPath = string.Empty;
                        this.downloadInfoDict.TryGetValue(FirstKey, out LocalPath);
                        if (!string.IsNullOrEmpty(LocalPath))
                        {
                            // A cached row only counts if its file still exists. A missing file
                            // falls through to a new download, and the later insert adds another
                            // row for the same key.
                            if (File.Exists(LocalPath))
                            {
                                isDownload = true;
                                ++this.uSuccessCount;

                                {
                                    // Points the photo at the existing local file and clears its
                                    // download URL and sync flag, then AcceptChanges commits these
                                    // edits to the record.
                                    photo.IsSyncData = false;
                                    photo.DownloadURL = string.Empty;
                                    photo.Path = LocalPath;

                                    photo.Record.storeMedium = StoreMedium.File;
                                    photo.AcceptChanges();
                                }

                                Loger.Trace("sync PhotosTask DownloadPhotos photo is donwloaded:" + LocalPath);
                                // The dummy task has already succeeded, so the batch's completion
                                // does not wait on photos that are already on disk.
                                downloader.Add(new DummyAsyncTask(true, null));
                            }
                        }
                    }
                    //如果文件不存在，则创建文件，并保持照片记录
                    if (!isDownload)
                    {
                        // Each download is started right after it is added. PhotoItemCompleted
                        // records its result, and DownloaderAllCompleted later persists all
                        // successes.
                        HttpDownloaderTask httpTask = new HttpDownloaderTask(photo, this.syncPhotoPath,
                                                                             new SyncCompletedHandler(PhotoItemCompleted),
                                                                             null);
                        downloader.Add(httpTask);
                        httpTask.Start();
                        // Only real downloads are counted here. IsAllFail compares this count
                        // against the batch size.
                        ++this.taskCount;
                    }
                }
                // Clearing after all tasks are created lets DownloadPhoto start filling the next
                // batch.
                downloadPhotos.Clear();
            }
            return downloader;
        }

        /// <summary>
        /// 图片超过10个，就进行异步下载
        /// </summary>
        /// <param name="photo">待下载的图片</param>
        /// <returns>异步下载任务，未开始下载时为null</returns>
        public MultiAsyncTask DownloadPhoto(Photo photo)
        {
            // The flush happens before the add, so a new photo goes into the next batch. Calls 1
            // to 10 return null; call 11 flushes the first ten and leaves one photo buffered.
            // Photos still buffered at the end are only sent when the caller invokes
            // RealDownloadPhotos directly.
            MultiAsyncTask downloader = null;
            if (this.downloadPhotos.Count == uMaxLen)
            {
                downloader = this.RealDownloadPhotos();
            }
            this.downloadPhotos.Add(photo);
            return downloader;
        }
        /// <summary>
        /// 判断下载图片任务是否完全失败
        /// </summary>
        public bool IsAllFail()
        {
            // True only when the last batch had ten real downloads and nothing succeeded. For
            // example, ten tasks with zero successes gives true. Nine tasks plus one cached file
            // gives false, because the count is 9 and uSuccessCount is 1.
            return (this.taskCount > 0) && (uMaxLen == this.taskCount) && (this.uSuccessCount == 0);
        }

        /// <summary>
        /// 异步下载完成之后，对文件的处理，路径等
        /// </summary>
        private void DownloaderAllCompleted(object sender, SyncCompletedEventArgs e)
        {
            // If any insert throws before Commit, the whole batch's transaction is never committed
            // and the error is only logged, so those photos download again next time.
            try
            {
                this.AddDownloadPhotosToDB();
            }
            catch (Exception ex)
            {
                Loger.Error("AddDownloadPhotosToDB:" + ex.Message);
            }
        }
        /// <summary>
        /// 把下载图片的存储记录记录到数据库中
        /// </summary>
        private void AddDownloadPhotosToDB()
        {
            if (this.preSaveDBinfoDict.Count > 0)
            {
                // Wraps all inserts for the batch in one transaction, so the rows are written
                // together.
                using (DbTransaction trans = PhotosSqliteHelper.Connection.BeginTransaction())
                {
                    using (DbCommand cmd = PhotosSqliteHelper.Connection.CreateCommand())
                    {
                        foreach (KeyValuePair<Photo, string> p in preSaveDBinfoDict)
                        {
                            // One command object is reused for every photo. Clearing the
                            // parameters each pass keeps the previous photo's values from being
                            // added twice.
                            string sql = "INSERT INTO DownloadPhotos(FileName,FingerPrint,Size,LocalPath) VALUES(@FileName,@FingerPrint,@Size,@LocalPath)";
                            cmd.CommandText = sql;
                            cmd.Parameters.Clear();
                            AddParameter(cmd, "@FileName", p.Key.FileName);
                            AddParameter(cmd, "@FingerPrint", p.Key.FingerPrint);
                            AddParameter(cmd, "@Size", p.Key.Size);
                            AddParameter(cmd, "@LocalPath", p.Value);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
        }

        private static void AddParameter(DbCommand cmd, string name, object value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // Converts a null value to DBNull, which ADO.NET requires to store SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }


        /// <summary>
        /// 每个异步图片下载完成回调方法，任务完成后，完成下载
        /// </summary>
        private void PhotoItemCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Failed downloads are neither counted nor recorded, so they are retried when the
            // photo is requested again.
            if (e.IsSuccessCompleted)
            {
                HttpDownloaderTask task = sender as HttpDownloaderTask;
                if (task != null)
                {
                    // Keyed by the Photo object, so a second success for the same photo overwrites
                    // its path instead of adding a row.
                    this.preSaveDBinfoDict[task.DownloadPhoto] = task.LocalPath;
                }
                ++this.uSuccessCount;
            }
        }

        /// <summary>
        /// 打开文件的数据库查询
        /// </summary>
        private SqliteHelper PhotosSqliteHelper
        {
            get
            {
                // The file's existence is checked after the helper is constructed. When the file
                // is absent, CreateDBFile creates both the file and the DownloadPhotos table.
                if (this.helper == null)
                {
                    string dbPath = Path.Combine(this.syncPhotoPath,cacheDBName);
                    this.helper = new SqliteHelper(dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.LogModuleException);
                    if (!new FileInfo(dbPath).Exists)
                    {
                        this.CreateDBFile(dbPath);
                    }
                }
                return this.helper;
            }
        }

        private bool CreateDBFile(string dbPath)
        {
            bool isSuccess = false;
            try
            {
                SQLiteConnection.CreateFile(dbPath);
                // These four columns are the ones read by LoadDownloadFileDictionary and written
                // by AddDownloadPhotosToDB.
                this.helper.ExecuteNonQuery("CREATE TABLE DownloadPhotos (FileName VARCHAR,FingerPrint VARCHAR,Size INTEGER,LocalPath VARCHAR)");
                isSuccess = true;
            }
            catch (Exception ex)
            {
                Loger.Write(ex);
            }
            return isSuccess;
        }
    }
    /// <summary>
    /// Sends requests in a fixed order: first a zone list, then an account lookup for the list ids,
    /// then one record query per list. Each later request rebuilds its parameters from
    /// saveParameters.
    /// </summary>
    internal class RemindersNewTask : iCloudSyncRequestTask
    {
        private ReminderList reminderList;
        private readonly string remindersws;

        private const string remindersUrl = "/database/1/com.apple.reminders/production/private";

        /// <summary>
        /// A copy of the constructor's parameters. GetListIDs and GetReminderInfos rebuild the
        /// parameter list from it, so an earlier request's JSON body is never sent again.
        /// </summary>
        private List<RequestParameter> saveParameters = new List<RequestParameter>();

        public RemindersNewTask(string baseUrl, ReminderList reminderList, params RequestParameter[] parameters)
            : base(baseUrl, parameters)
        {
            saveParameters.AddRange(parameters);
            remindersws = baseUrl;
            this.reminderList = reminderList;
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Trace("sync RemindersNewTask OnWork.");
            long responseHeaderContentLength = 0;
            reminderList.ListClear();
            // The first request lists zones. It extends the parameter list passed to the base
            // constructor, rather than a fresh copy.
            this.baseUrl = remindersws + "/database/1/com.apple.reminders/production/private/zones/list?";
            this.parameters.Add(new RequestParameter("getCurrentSyncToken", true));
            bool success = base.OnWork(workUserState);

            if (success)
            {
                responseHeaderContentLength += ResponseContentLength;
                var userRecordName = "";
                // Only the owner of the first zone is used. userRecordName stays empty when the
                // array has no entries.
                foreach (var json in jresponse["zones"] as JArray)
                {
                    userRecordName = json["zoneID"]["ownerRecordName"].ToString();
                    break;
                }
                List<string> listIDs = new List<string>();
                success = this.GetListIDs(userRecordName, ref listIDs);
                if (success)
                {
                    responseHeaderContentLength += ResponseContentLength;
                    foreach (var listid in listIDs)
                    {
                        bool reminderSuccess = GetReminderInfos(userRecordName, listid);
                        if (reminderSuccess)
                        {
                            responseHeaderContentLength += ResponseContentLength;
                        }
                        // success is already true at this point, so a failing list query does not
                        // turn the overall result false. It only leaves that list's reminders out
                        // and its bytes uncounted.
                        success |= reminderSuccess;
                    }
                }
            }
            // Stores the total bytes from successful responses only.
            reminderList.Owner.DBSize = responseHeaderContentLength;
            Loger.Trace("sync RemindersNewTask OnWork end." + success + ",errorCode:" + base.ErrorCode);
            return success;
        }

        /// <summary>
        /// Skips any recordName already in the list. For each new record it decodes the title and
        /// notes with DecodeText and converts the timestamps with UnixTimeStampToDateTime.
        /// </summary>
        private void Parse(JArray reminders)
        {
            if (reminders != null)
            {
                foreach (var reminder in reminders)
                {
                    string uId = reminder.Value<string>("recordName");
                    if (this.reminderList.FindByUid(uId) == null)
                    {
                        var fields = reminder["fields"];
                        if (fields != null)
                        {
                            var TitleDocument = fields["TitleDocument"].Value<string>("value");
                            string titleValue = this.DecodeText(TitleDocument);
                            DateTime startDateTime = DateTime.MinValue;
                            //截止时间
                            var startDate = fields["StartDate"];
                            if (startDate != null)
                            {
                                // When StartDate is absent, the creation date is used instead (see
                                // below). If both are absent, the reminder is added with
                                // DateTime.MinValue.
                                startDateTime = UnixTimeStampToDateTime(startDate.Value<long>("value"));
                            }
                            //创建时间
                            DateTime createDateTime = DateTime.MinValue;
                            var createDate = fields["CreationDate"];
                            if (createDate != null)
                            {
                                createDateTime = UnixTimeStampToDateTime(createDate.Value<long>("value"));
                                if (startDateTime == DateTime.MinValue)
                                {
                                    startDateTime = createDateTime;
                                }
                            }
                            Reminder reduce = this.reminderList.Add(titleValue, startDateTime, uId) as Reminder;
                            // AddedTime keeps whatever Add assigned unless a CreationDate was
                            // present.
                            if (createDateTime != DateTime.MinValue)
                            {
                                reduce.AddedTime = createDateTime;
                            }
                            //修改时间
                            var modifyDate = fields["LastModifiedDate"];
                            if (modifyDate != null)
                            {
                                reduce.ModifiedTime = UnixTimeStampToDateTime(modifyDate.Value<long>("value"));
                            }
                            var notesDocument = fields["NotesDocument"];
                            if (notesDocument != null)
                            {
                                reduce.Description = DecodeText(notesDocument.Value<string>("value"));
                            }
                            //完成时间
                            var finishDate = fields["CompletionDate"];
                            if (finishDate != null)
                            {
                                reduce.CompletionTime = UnixTimeStampToDateTime(finishDate.Value<long>("value"));
                            }
                            else
                            {
                                // With no CompletionDate, the completion time is reset to default
                                // so the reminder counts as not completed.
                                reduce.CompletionTime = default(DateTime);
                            }
                            var Deleted = fields["Deleted"];
                            var Completed = fields["Completed"];
                            var AllDay = fields["AllDay"];
                            var Imported = fields["Imported"];
                            var Priority = fields["Priority"];
                            if (Priority != null)
                            {
                                // The integer value is cast straight to ReminderPriorityLevel,
                                // with no range check.
                                reduce.Priority = (ReminderPriorityLevel)Priority.Value<int>("value");
                            }
                            var Flagged = fields["Flagged"];
                            if (Flagged != null)
                            {
                                // Any nonzero value counts as flagged.
                                reduce.IsFlagged = Flagged.Value<int>("value") != 0;
                            }
                            var AlarmIDs = fields["AlarmIDs"];
                            // Called once all fields are set, so the list treats the parsed
                            // reminder as unchanged.
                            reduce.AcceptChanges();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Base64-decodes the input, decompresses it, then pulls out the bytes between marker bytes
        /// and reads them as UTF-8. Decompressed data of five bytes or fewer yields an empty
        /// string.
        /// </summary>
        private string DecodeText(string input)
        {
            string str = string.Empty;
            byte[] bytesvalue = Convert.FromBase64String(input);
            byte[] bytearray;
            // If the first three bytes match the gzip header it uses gzip; any other data is
            // treated as zip.
            if (bytesvalue[0] == 31 && bytesvalue[1] == 139 && bytesvalue[2] == 8)
            {
                //gzip格式压缩数据
                bytearray = ZipHelper.DeGZipCompress(bytesvalue);
            }
            else
            {
                //zip格式压缩数据
                bytearray = ZipHelper.DeZipCompress(bytesvalue);
            }

            int byteleg = bytearray.Length;
            List<byte> dearbyte = new List<byte>();
            if (byteleg > 5)
            {
                bool isbreak = false;
                for (int i = 0; i < byteleg; i++)
                {
                    // Finds a 0x1a that has at least three bytes after it. It then copies from
                    // just past the next 0x12 up to the next 0x1a or the end. For example, bytes
                    // 0x1a 0x05 0x12 'H' 'i' 0x1a give "Hi". If no 0x12 follows, index stays 0,
                    // bytes from the start are copied, and the scan continues.
                    if ((i + 3 < byteleg) && (bytearray[i] == 0x1a))
                    {
                        int index = 0;
                        //从当前位置的下一位开始找0x12
                        for (int j = i + 1; j < byteleg; j++)
                        {
                            if (bytearray[j] == 0x12)
                            {
                                index = j + 1;
                                isbreak = true;
                                break;
                            }
                        }
                        for (int h = index; h < byteleg; h++)
                        {
                            if (bytearray[h] == 0x1a)
                            {
                                break;
                            }
                            dearbyte.Add(bytearray[h]);
                        }
                    }
                    // Stops after the first segment that had a 0x12, so only one text run is
                    // returned.
                    if (isbreak)
                    {
                        break;
                    }
                }
            }
            if (dearbyte.Count > 0)
            {
                str = Encoding.UTF8.GetString(dearbyte.ToArray());
            }
            return str;
        }

        /// <summary>
        /// Queries LookupValidatingReferences records whose reference field equals
        /// "List/&lt;listID&gt;" in the user's Reminders zone. The records returned are passed to
        /// Parse.
        /// </summary>
        private bool GetReminderInfos(string userRecordName, string listID)
        {
            // Rebuilds the parameters from the constructor's set, so the previous request's
            // unnamed JSON parameter is not sent again.
            parameters.Clear();
            this.parameters = new List<RequestParameter>(saveParameters);
            this.parameters.Add(new RequestParameter("getCurrentSyncToken", true));
            JObject jsonQuery = new JObject();
            jsonQuery.Add("recordName", "List/" + listID);
            jsonQuery.Add("action", "VALIDATE");
            JObject jsonType = new JObject();
            jsonType.Add("value", jsonQuery);
            jsonType.Add("type", "REFERENCE");
            JObject jsonFilterBy = new JObject();
            jsonFilterBy.Add("comparator", "EQUALS");
            jsonFilterBy.Add("fieldName", "reference");
            jsonFilterBy.Add("fieldValue", jsonType);
            JArray jsonArrayfilterBy = new JArray();
            jsonArrayfilterBy.Add(jsonFilterBy);
            JObject jsonQueryT = new JObject();
            jsonQueryT.Add("recordType", "LookupValidatingReferences");
            jsonQueryT.Add("filterBy", jsonArrayfilterBy);
            JObject jsonZoneID = new JObject();
            jsonZoneID.Add("zoneName", "Reminders");
            jsonZoneID.Add("ownerRecordName", userRecordName);
            jsonZoneID.Add("zoneType", "REGULAR_CUSTOM_ZONE");
            JObject jsonInput = new JObject();
            jsonInput.Add("query", jsonQueryT);
            jsonInput.Add("zoneID", jsonZoneID);
            // The unnamed parameter carries the serialized query object for this request.
            this.parameters.Add(new RequestParameter("", jsonInput.ToString(), true));

            this.baseUrl = remindersws + "/database/1/com.apple.reminders/production/private/records/query?";
            bool success = base.OnWork(workUserState);
            if (success)
            {
                Parse(jresponse["records"] as JArray);
            }
            return success;
        }

        /// <summary>
        /// Looks up the "Account/&lt;user&gt;" record and reads list ids from its base64
        /// ListIDsMergeableOrdering field. The field is decoded as ASCII and split into lines.
        /// Clearing the list first means a failed request returns an empty list.
        /// </summary>
        private bool GetListIDs(string userRecordName, ref List<string> listIDs)
        {
            listIDs.Clear();
            parameters.Clear();
            this.parameters = new List<RequestParameter>(this.saveParameters);
            this.parameters.Add(new RequestParameter("getCurrentSyncToken", true));
            JObject jsonRecords = new JObject();
            jsonRecords.Add("recordName", "Account/" + userRecordName);
            JArray jsonrecordsArray = new JArray();
            jsonrecordsArray.Add(jsonRecords);
            JObject jsonZoneID = new JObject();
            jsonZoneID.Add("zoneName", "Reminders");
            jsonZoneID.Add("ownerRecordName", userRecordName);
            jsonZoneID.Add("zoneType", "REGULAR_CUSTOM_ZONE");
            JObject jsonInput = new JObject();
            jsonInput.Add("records", jsonrecordsArray);
            jsonInput.Add("zoneID", jsonZoneID);
            this.parameters.Add(new RequestParameter("", jsonInput.ToString(), true));

            this.baseUrl = remindersws + "/database/1/com.apple.reminders/production/private/records/lookup?";
            bool success = base.OnWork(workUserState);
            if (success)
            {
                foreach (var json in jresponse["records"] as JArray)
                {
                    if (json["fields"] != null && json["fields"]["ListIDsMergeableOrdering"] != null)
                    {
                        string str = json["fields"]["ListIDsMergeableOrdering"].Value<string>("value");
                        string[] strs = Encoding.ASCII.GetString(Convert.FromBase64String(str)).Split('\n');
                        foreach (var s in strs)
                        {
                            // A line is used only when '$' appears after position 0. The 36
                            // characters after it are taken as the id, so a shorter tail makes
                            // Substring throw. A '$' at index 0 is skipped.
                            if (s.IndexOf('$') > 0)
                            {
                                string sid = s.Substring(s.IndexOf('$') + 1, 36);
                                listIDs.Add(sid);
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// The base headers are set first so that this Referer value replaces any Referer the base
        /// supplies.
        /// </summary>
        protected override void SetRequestHeader(Dictionary<string, string> headerKeyValues)
        {
            base.SetRequestHeader(headerKeyValues);
            headerKeyValues["Referer"] = "https://www.icloud.com/applications/reminders2/current/zh-cn/index.html?rootDomain=www";
        }

        /// <summary>
        /// Returns the list that OnWork filled. It holds nothing useful until OnWork has run.
        /// </summary>
        public override object Result
        {
            get
            {
                return this.reminderList;
            }
        }

        public override RequestType RequestType
        {
            get { return ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.RequestType.Reminders; }
        }
    }

    /// <summary>
    /// Fills the reminder list from a startup response, which also carries the collection titles,
    /// and then from a completed-reminders response. Both requests use the same adjusted
    /// parameters.
    /// </summary>
    internal class RemindersTask : iCloudSyncRequestTask
    {
        private ReminderList reminderList;

        /// <summary>
        /// Maps each collection guid to its title. It is rebuilt on every run, and Parse uses it to
        /// fill each reminder's List name.
        /// </summary>
        private Dictionary<string, string> collections;

        private readonly string remindersws;

        /// <summary>
        /// The index of each code matches System.DayOfWeek, where Sunday is 0, so Array.IndexOf
        /// converts "MO" to 1 and "SA" to 6.
        /// </summary>
        private string[] DayOfWeek = new string[] {"SU","MO","TU","WE","TH","FR","SA"};

        /// <summary>
        /// Adjusts the inherited parameters: clientVersion is set to "4.0", the two ckjs entries
        /// are removed, and language and time zone are added.
        /// </summary>
        public RemindersTask(string baseUrl, ReminderList reminderList, params RequestParameter[] parameters)
            : base(baseUrl + "/rd/startup", parameters)
        {
            remindersws = baseUrl;
            this.parameters.Find(x => string.Equals(x.Name, "clientVersion")).Value = "4.0";
            this.parameters.RemoveAll(x => string.Equals(x.Name, "ckjsBuildVersion"));
            this.parameters.RemoveAll(x => string.Equals(x.Name, "ckjsVersion"));
            this.parameters.Add(new RequestParameter("lang", "en-us"));
            this.parameters.Add(new RequestParameter("usertz", TimeZoneHelper.CurrentTimeZoneId));
            this.reminderList = reminderList;
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Trace("sync RemindersTask OnWork.");
            long responseHeaderContentLength = 0;
            base.StepCount = 4;
            // Reset on every run because the second request below switches baseUrl to the
            // completed endpoint.
            baseUrl = remindersws + "/rd/startup";
            reminderList.ListClear();
            bool success = base.OnWork(workUserState);
            if (success)
            {
                responseHeaderContentLength += ResponseContentLength;
                collections = new Dictionary<string, string>();
                //加载提醒项目清单，先加载数据再解析提醒数据，因为我们需要从清单里得到映射，才能插入到记录里
                if (jresponse["Collections"] != null)
                {
                    // Collections must be loaded before Parse, which looks up each reminder's
                    // pGuid here. A repeated guid makes Dictionary.Add throw.
                    foreach (var json in jresponse["Collections"] as JArray)
                    {
                        collections.Add(json.Value<string>("guid"), json.Value<string>("title"));
                    }
                }
                this.Parse(jresponse["Reminders"] as JArray);

                baseUrl = remindersws + "/rd/completed";
                // Sends the same parameters to the completed endpoint. Parse skips guids already
                // added, so a reminder found in both responses keeps its startup data. The run's
                // result is this request's result.
                success = base.OnWork(workUserState);
                if (success)
                {
                    responseHeaderContentLength += ResponseContentLength;
                    this.Parse(jresponse["Reminders"] as JArray);
                }
            }
            reminderList.Owner.DBSize = responseHeaderContentLength;
            Loger.Trace("sync RemindersTask OnWork end." + success + ",errorCode:" + base.ErrorCode);
            return success;
        }

        /// <summary>
        /// Adds only guids not already in the list, reading title, dates, priority, recurrence,
        /// first-alarm location and collection name from each one.
        /// </summary>
        private void Parse(JArray reminders)
        {
            if (reminders != null)
            {
                foreach (var reminder in reminders)
                {
                    string uId = reminder.Value<string>("guid");
                    if (this.reminderList.FindByUid(uId) == null)
                    {
                        var createdDate = reminder["createdDate"];
                        var jsonArray = createdDate;
                        // The due date, when present, is used for the reminder's time in place of
                        // the creation date.
                        if (reminder["dueDate"] != null)
                        {
                            jsonArray = reminder["dueDate"] as JArray;
                        }
                        DateTime time = JArrayToDateTime(jsonArray, DateTimeKind.Local);
                        var theJArray = jsonArray as JArray;
                        // Applies only when the token is a JArray whose element 4 equals 12 and
                        // element 6 is below 600. The time is moved forward 12 hours and back one
                        // day, a net shift of 12 hours earlier.
                        if (theJArray != null && theJArray[6].Value<int>() < 600 && theJArray[4].Value<int>() == 12)
                        {
                            time = time.AddHours(12);
                            time = time.AddDays(-1);
                        }

                        Reminder reduce = reminderList.Add(reminder.Value<string>("title"), time, uId) as Reminder;

                        reduce.AddedTime = JArrayToDateTime(createdDate, DateTimeKind.Utc);
                        DateTime modifiedTime = JArrayToDateTime(reminder["lastModifiedDate"], DateTimeKind.Utc);
                        // A missing or unparsed lastModifiedDate leaves MinValue, so the modified
                        // time falls back to the added time.
                        reduce.ModifiedTime = modifiedTime == DateTime.MinValue ? reduce.AddedTime : modifiedTime;

                        reduce.Description = reminder.Value<string>("description");

                        if (reminder["priority"] != null)
                        {
                            reduce.Priority = (ReminderPriorityLevel)reminder.Value<int>("priority");
                        }

                        // A completedDate that is present but not an array leaves CompletionTime
                        // as it was.
                        if (reminder["completedDate"] != null)
                        {
                            var compDate = reminder["completedDate"] as JArray;
                            if (compDate != null)
                            {
                                reduce.CompletionTime = JArrayToDateTime(compDate, DateTimeKind.Utc);
                            }
                        }
                        else
                        {
                            reduce.CompletionTime = default(DateTime);
                        }

                        if (reminder["recurrence"] != null && reminder["recurrence"].HasValues)
                        {
                            var recurrence = reminder["recurrence"];

                            // The frequency name is parsed case-insensitively into
                            // ReminderRepeatType. A name with no matching member makes Enum.Parse
                            // throw.
                            reduce.Repeat = (ReminderRepeatType)Enum.Parse(typeof(ReminderRepeatType), recurrence.Value<string>("freq"), true);
                            reduce.RepeatInterval = recurrence.Value<int>("interval");

                            if (recurrence["count"] != null && recurrence["count"].Type != JTokenType.Null)//如果为null时，Value(int)则返回0.所以这里要做空判断
                            {
                                reduce.RepeatCount = recurrence.Value<int>("count");
                            }

                            //每周
                            if (reduce.Repeat == ReminderRepeatType.Week)
                            {
                                // For weekly repeats, the byDay integers are copied into
                                // RepeatDays unchanged.
                                var byDay = recurrence["byDay"];
                                if (byDay != null && byDay.HasValues)
                                {
                                    var byDayArray = byDay as JArray;
                                    reduce.RepeatDays = new List<int>(byDayArray.Values<int>()).ToArray();
                                }
                            }
                            //按周
                            if (reduce.Repeat == ReminderRepeatType.Month)
                            {
                                var weekDays = recurrence["weekDays"];
                                if (weekDays != null && weekDays.HasValues)
                                {
                                    //根据具体的值，求数组
                                    var dayValue = weekDays as JArray;
                                    // For monthly repeats, each day code is mapped to its index in
                                    // DayOfWeek, so "MO" gives 1 and "FR" gives 5. An unknown code
                                    // gives -1.
                                    reduce.RepeatDays = new int[dayValue.Count];
                                    for (int i = 0; i < dayValue.Count; ++i)
                                    {
                                        reduce.RepeatDays[i] = Array.IndexOf(DayOfWeek, dayValue[i].ToString());
                                    }
                                }
                            }
                            //每年
                            if (reduce.Repeat == ReminderRepeatType.Year)
                            {
                                var byMonth = recurrence["byMonth"];
                                if (byMonth != null && byMonth.HasValues)
                                {
                                    var byMonthArray = byMonth as JArray;
                                    // For yearly repeats, RepeatDays holds the byMonth values.
                                    reduce.RepeatDays = new List<int>(byMonthArray.Values<int>()).ToArray();
                                }
                            }

                            //按月中的周几重复
                            if (recurrence["frequencyDays"] != null && recurrence.Value<string>("frequencyDays") != null)
                            {
                                // Any value other than the six listed leaves RepeatWeekOfMonth
                                // unchanged.
                                switch (recurrence.Value<string>("frequencyDays"))
                                {
                                    case "1st":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.One;
                                        }
                                        break;
                                    case "2nd":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.Two;
                                        }
                                        break;
                                    case "3rd":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.Three;
                                        }
                                        break;
                                    case "4th":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.Four;
                                        }
                                        break;
                                    case "5th":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.Five;
                                        }
                                        break;
                                    case "last":
                                        {
                                            reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.Last;
                                        }
                                        break;
                                }

                                var weekDays = recurrence["weekDays"] as JArray;
                                if (weekDays != null)
                                {
                                    // Only the first weekday code is used. For example, "TU" gives
                                    // index 2, which is DayOfWeek.Tuesday.
                                    reduce.RepeatWeekDay = (System.DayOfWeek)Array.IndexOf(DayOfWeek, weekDays[0].ToString());
                                }
                            }
                            else
                            {
                                reduce.RepeatWeekOfMonth = ReminderRepeatWeekOfMonth.None;
                            }

                            //重复截止
                            if (recurrence["until"] != null && recurrence["until"].HasValues)
                            {
                                var until = recurrence["until"] as JArray;
                                // The repeat end time is read as UTC.
                                reduce.EndRepeatTime = JArrayToDateTime(until, DateTimeKind.Utc);
                            }
                        }

                        var alarms = reminder["alarms"];
                        if (alarms != null && alarms.HasValues)
                        {
                            // Only the first alarm is read. "\\n" here is the two-character
                            // sequence of a backslash and an n, not a newline, and each one is
                            // replaced by a space.
                            var alarmobj = alarms[0];
                            if (alarmobj != null && alarmobj.HasValues)
                            {
                                var structuredLocation = alarmobj["structuredLocation"];
                                if (structuredLocation != null && structuredLocation.HasValues)
                                {
                                    string str = structuredLocation.Value<string>("address");
                                    reduce.Location = str.Replace("\\n", " ");
                                    str = structuredLocation.Value<string>("title");
                                    reduce.LocationTitle = str.Replace("\\n", " ");
                                }
                            }
                        }

                        string guid = reminder.Value<string>("pGuid");
                        string name;
                        // A pGuid with no matching collection leaves name null, so List is set to
                        // null.
                        collections.TryGetValue(guid, out name);
                        reduce.List = name;
                        reduce.AcceptChanges();
                    }
                }
            }
        }

        /// <summary>
        /// The base headers are applied first, then the Referer is set for this endpoint.
        /// </summary>
        protected override void SetRequestHeader(Dictionary<string, string> headerKeyValues)
        {
            base.SetRequestHeader(headerKeyValues);
            headerKeyValues["Referer"] = "https://www.icloud.com/applications/reminders/current/zh-cn/index.html?";
        }

        public override object Result
        {
            get
            {
                return this.reminderList;
            }
        }

        public override RequestType RequestType
        {
            get { return ZALRELIN.Device.iCloudBackupAndSync.iCloudSync.RequestType.Reminders; }
        }
    }
}
