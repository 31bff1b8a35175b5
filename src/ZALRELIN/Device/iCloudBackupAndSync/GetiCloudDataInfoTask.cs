/*
 * Downloads the iCloud data types chosen in a flag set through a native library and waits until
 * they finish. OnWork registers the native callbacks, queues one numeric request code per selected
 * type in downList, starts each request, then polls the static DownloadCompleted flag every 500
 * ms. The native error callback removes finished codes, reports overall percent progress and sets
 * that flag once the list is empty or a failure arrives. The progress and size callbacks fill
 * downloadProcessInfo and raise StepProgressChanged. Cancel and Complete then save a download
 * record marking the backup as downloaded or not.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using System.IO;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    class GetiCloudDataInfoTask : AsyncTask
    {
        BackupFileInfo backupInfo;
        /// <summary>
        /// Flag set of content types; each flag that is set adds one request in OnWork.
        /// </summary>
        iCloudBackupContentTypes selectDownloadType;
        /// <summary>
        /// Set only when the polling loop in OnWork sees DownloadCompleted; Complete uses it to
        /// decide whether to save a finished record.
        /// </summary>
        bool isRealCompleted;

        /// <summary>
        /// Raised from the native callbacks with downloadProcessInfo as the sender.
        /// </summary>
        public event IAsyncTaskStepProgressChangedEventHandler StepProgressChanged;

        public GetiCloudDataInfoTask(BackupFileInfo backupInfo, iCloudBackupContentTypes selectDownloadType, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.backupInfo = backupInfo;
            this.selectDownloadType = selectDownloadType;
            // The delegates are kept in fields so they stay reachable while the native library
            // holds them after SetCallBackFunc.
            icloudprogressChanged = new iCloudApiToDeviceProgress(iCloudApiToDeviceProgressLocal);
            icloudResult = new iCloudApiToDeviceError(iCloudApiToDeviceErrorLocal);
            icloudDeviceInfo = new iCloudApiToDeviceInfo(iCloudApiToDeviceInfoLocal);
            downList = new List<int>();
            downloadProcessInfo = new DownloadProcessInfo();
        }

        /// <summary>
        /// Native end-of-request callback: erro 0 means the request succeeded. A pending code is
        /// removed, overall progress is recomputed and the per-type result is published.
        /// </summary>
        public void iCloudApiToDeviceErrorLocal(int reqType, int erro)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("<GetiCloudDataInfoTask> iCloudApiToDeviceErrorLocal:{0},{1}", reqType, erro));
            if (downList.Contains(reqType))
            {
                downList.Remove(reqType);
                // Percent of requests finished: with ToalCount 3 and two codes still pending, (3 -
                // 2) * 100 / 3 gives 33.
                this.OnProgress((this.ToalCount - downList.Count) * 100 / this.ToalCount);

                downloadProcessInfo.DownloadDateType = GetContentTypes(reqType);
                downloadProcessInfo.ErrorType = erro;
                if (erro == 0)
                {
                    downloadProcessInfo.CompleteFlg = true;
                }
                else
                {
                    downloadProcessInfo.CompleteFlg = false;
                }
                if (erro != 0)
                {
                    // Once set, ErrorCode is never cleared here, so OnWork returns false even if
                    // later types succeed.
                    this.ErrorCode = erro;
                }
                if (this.StepProgressChanged != null)
                {
                    StepProgressChanged(downloadProcessInfo, new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0, null));
                }

            }

            // Any nonzero code ends the wait, even for a code not in the list and even with other
            // types still pending.
            if ((downList.Count == 0) || (erro != 0))
            {
                DownloadCompleted = true;
            }
        }

        /// <summary>
        /// Native size callback for the photo request: stores the item count and total size so
        /// later progress can be related to them.
        /// </summary>
        public void iCloudApiToDeviceDimInfoCallBack(int reqType, int count, long totalSize, int error, long restTime)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("<GetiCloudDataInfoTask> iCloudApiToDeviceDimInfo:{0},{1},{2},{3},{4}", reqType, count, totalSize, error, restTime));
            downloadProcessInfo.DownloadDateType = GetContentTypes(reqType);
            downloadProcessInfo.Total = count;
            downloadProcessInfo.TotalSize = totalSize;
            downloadProcessInfo.CompleteFlg = false;

            if (this.StepProgressChanged != null)
            {
                StepProgressChanged(downloadProcessInfo, new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0, null));
            }
        }
        /// <summary>
        /// Static, so progress callbacks from every instance are serialized on one lock.
        /// </summary>
        static object lockobj = new object();
        public void iCloudApiToDeviceProgressLocal(int reqType, int iCurCount, long iCurSize, int restTime)
        {
            lock (lockobj)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("<GetiCloudDataInfoTask> iCloudApiToDeviceProgressLocal :{0},{1},{2},{3}\n", reqType.ToString(), iCurCount.ToString(), iCurSize.ToString(), restTime.ToString()));
                // With a single request the only percent step is 0 to 100, so each callback adds
                // one instead; the check lets 80 grow to 81, which is the ceiling.
                if (this.ToalCount == 1 && !DownloadCompleted)
                {
                    if (this.SingerPross <= 80)
                    {
                        this.SingerPross++;
                    }
                    this.OnProgress(this.SingerPross);
                }

                this.downloadProcessInfo.DownloadDateType = GetContentTypes(reqType);
                this.downloadProcessInfo.DataCount = iCurCount;

                if (this.downloadProcessInfo.DownloadDateType == iCloudBackupContentTypes.Photos)
                {

                    // DownloadSize is only updated while restTime is nonzero.
                    if (restTime != 0)
                    {
                        this.downloadProcessInfo.DownloadSize = iCurSize;
                    }
                    // Total comes from the size callback; until it arrives it is 0 and no photo
                    // percent is reported.
                    if (downloadProcessInfo.Total != 0)
                    {
                        this.OnProgress((this.ToalCount - downList.Count) * 100 / this.ToalCount + (this.downloadProcessInfo.DataCount / downloadProcessInfo.Total));
                    }

                    // Raises the event only when the count changed since the last report, or on
                    // any report with restTime 0; index starts at -1, so the first report with
                    // restTime nonzero passes.
                    if ((index != iCurCount && restTime != 0) || (restTime == 0))
                    {
                        // The device's photo manager must be a PhotoManager, or the cast throws.
                        PhotoManager manager = (PhotoManager)backupInfo.Device.PhotoManager;

                        if (this.StepProgressChanged != null)
                        {

                            StepProgressChanged(downloadProcessInfo, new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0, manager.UpdatePhoto()));
                        }
                        index = iCurCount;
                    }
                }
            }
        }

        public void iCloudApiToDeviceInfoLocal(int reqType, int minTime, long totalSize)
        {

        }
        private void ClearDownloadDir()
        {
            // Sync folder sits beside the backup's parent folder: for FilePath C:\a\b\c it is
            // C:\a\sync.
            string syncPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(this.backupInfo.FilePath)), "sync");
            try
            {
                if (Directory.Exists(syncPath))
                {
                    Directory.Delete(syncPath, true);
                }
                // Deleting and recreating leaves an empty folder; any IO error is only logged.
                if (!Directory.Exists(syncPath) && Directory.CreateDirectory(syncPath).Exists)
                {
                    Loger.Info("<GetiCloudDataInfoTask> CreateDirectory:" + syncPath);
                }
            }
            catch (Exception ex)
            {
                Loger.Info("<GetiCloudDataInfoTask> delete path error:" + ex.Message);
            }
        }

        /// <summary>
        /// Maps a native request code back to its content type, matching the codes OnWork sends;
        /// any other code gives None.
        /// </summary>
        private iCloudBackupContentTypes GetContentTypes(int reqType)
        {
            iCloudBackupContentTypes ictypes = iCloudBackupContentTypes.None;
            switch (reqType)
            {
                case 0x08:
                    ictypes = iCloudBackupContentTypes.Notes;//日记
                    break;
                case 1:
                    ictypes = iCloudBackupContentTypes.Contacts;
                    break;
                case 2:
                    ictypes = iCloudBackupContentTypes.Calendar;
                    break;
                case 0x10:
                    ictypes = iCloudBackupContentTypes.Reminders;
                    break;
                case 0x16:
                    ictypes = iCloudBackupContentTypes.Photos;//照片
                    break;
                default:
                    ictypes = iCloudBackupContentTypes.None;
                    break;
            }
            return ictypes;
        }

        protected override bool OnWork(object workUserState)
        {
            System.Diagnostics.Trace.WriteLine("<GetiCloudDataInfoTask> Select type: " + this.selectDownloadType);
            // Resets per-run state, including the static DownloadCompleted shared with other
            // instances, before any request starts.
            downList.Clear();
            this.ToalCount = 0;
            DownloadCompleted = false;
            this.SingerPross = 0;
            // Stops native downloads before new requests are started.
            iCloudLoginTask.StopDown(31);
            // More than 20 minutes since the last login triggers a fresh web login with the stored
            // account; on success the login time restarts the 20-minute window.
            if ((DateTime.Now.Subtract(ZALRELIN.Device.iCloudBackupAndSync.iCloudBackupAndSyncManager.LoginTime).TotalMinutes - 20) > 0)
            {
                if (iCloudLoginTask.iCloudWebLogin(ZALRELIN.Device.iCloudBackupAndSync.iCloudBackupAndSyncManager.LoginAccountId, ZALRELIN.Device.iCloudBackupAndSync.iCloudBackupAndSyncManager.LoginPassword, "", 0) == 0)
                {
                    ZALRELIN.Device.iCloudBackupAndSync.iCloudBackupAndSyncManager.LoginTime = DateTime.Now;
                }
                else
                {
                    //工作异常退出
                    return false;
                }
            }

            // Callbacks are registered before any request is started.
            SetCallBackFunc(icloudResult, icloudprogressChanged, icloudDeviceInfo);

            if (!IsCancelled)
            {
                if ((this.selectDownloadType & iCloudBackupContentTypes.Notes) == iCloudBackupContentTypes.Notes)
                {
                    // Each code is added to downList and counted before its request starts, so an
                    // end callback for it finds the code pending.
                    downList.Add(8);
                    this.ToalCount++;
                    iCloudDownData(8);
                }

                if ((this.selectDownloadType & iCloudBackupContentTypes.Calendar) == iCloudBackupContentTypes.Calendar)
                {
                    downList.Add(2);
                    this.ToalCount++;
                    iCloudDownData(2);
                }

                if ((this.selectDownloadType & iCloudBackupContentTypes.Reminders) == iCloudBackupContentTypes.Reminders)
                {
                    downList.Add(16);
                    this.ToalCount++;
                    iCloudDownData(16);
                }
                if ((this.selectDownloadType & iCloudBackupContentTypes.Photos) == iCloudBackupContentTypes.Photos)
                {
                    // Photos start with GetiCloudDataInfo and the size callback instead of
                    // iCloudDownData.
                    downList.Add(22);
                    this.ToalCount++;
                    GetiCloudDataInfo(22, new iCloudApiToDeviceDimInfo(this.iCloudApiToDeviceDimInfoCallBack));
                }

                if ((this.selectDownloadType & iCloudBackupContentTypes.Contacts) == iCloudBackupContentTypes.Contacts)
                {
                    downList.Add(1);
                    this.ToalCount++;
                    iCloudDownData(1);
                }
            }
            // Nothing selected, or cancelled before any request: there is nothing to wait for.
            if (downList.Count == 0)
            {
                return true;
            }
            // If cancelled before DownloadCompleted is seen, the loop exits and isRealCompleted
            // stays false.
            while (IsCancelled == false)
            {
                System.Threading.Thread.Sleep(500);
                if (DownloadCompleted == true)
                {
                    isRealCompleted = true;
                    break;
                }
            }
            System.Diagnostics.Trace.WriteLine("<GetiCloudDataInfoTask> complete: " + this.ErrorCode);
            // ErrorCode keeps a failure any type reported, so one failure fails the whole task.
            if (this.ErrorCode != 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        bool RefreshToken()
        {
            return false;
        }

        public override void Cancel()
        {
            // Native downloads are stopped after the base cancel.
            base.Cancel();
            iCloudLoginTask.StopDown(31);
            // Cancelling marks the backup as not loaded and not downloaded, and saves that record.
            this.backupInfo.IsSyncLoaded = false;
            // The backup folder is created if absent before the record is saved.
            if (!Directory.Exists(this.backupInfo.FilePath))
            {
                Directory.CreateDirectory(this.backupInfo.FilePath);
            }
            this.backupInfo.DownloadState = iCloudBackupDownloadState.None;
            DownloadRecord record = new DownloadRecord(this.backupInfo);
            record.Composited = false;
            record.Save();
        }

        bool isInitEstime;
        long totalSize;
        long syncPhotoCount;
        int index = -1;
        /// <summary>
        /// Starts the time estimator once per task, sized by totalSize with a five-minute starting
        /// estimate.
        /// </summary>
        void InitEstime()
        {
            if (!isInitEstime)
            {
                isInitEstime = true;
                Loger.Trace("<GetiCloudDataInfoTask> GetiCloudDataInfoTask totalSize:" + totalSize);
                EstimatingInit(totalSize, 1048576, TimeSpan.FromMinutes(5));
                EstimatingStart();
            }
        }

        /// <summary>
        /// Handles a step named UpdateSize whose value is "total|count".
        /// </summary>
        void SyncPhoto_StepChanged(object sender, IAsyncTaskStepEventArgs e)
        {
            if (string.Compare(e.Name, "UpdateSize") == 0)
            {
                // The value must contain a '|'; a part that does not parse leaves its field at 0.
                string[] values = ((string)e.Value).Split('|');
                long.TryParse(values[0], out totalSize);
                long.TryParse(values[1], out syncPhotoCount);
                this.InitEstime();
            }
        }

        protected override void Complete(SyncCompletedEventArgs e)
        {
            // The base completion is always forwarded. Only a real completion writes the record.
            if (isRealCompleted)
            {
                Loger.Trace("<GetiCloudDataInfoTask> Complete." + e.Status);
                this.backupInfo.IsSyncLoaded = true;
                if (!Directory.Exists(this.backupInfo.FilePath))
                {
                    Directory.CreateDirectory(this.backupInfo.FilePath);
                }
                this.backupInfo.DownloadState = iCloudBackupDownloadState.All;
                DownloadRecord record = new DownloadRecord(this.backupInfo);
                record.Composited = true;
                record.Save();
                base.Complete(e);
            }
            if (IsCancelled || !isRealCompleted)
            {
                base.Complete(e);
            }
        }

        /// <summary>
        /// Cdecl delegates whose signatures match the native callbacks.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceDimInfo(int reqType, int count, long totalSize, int error, long restTime);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceError(int reqType, int erro);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceInfo(int reqType, int minTime, long totalSize);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceProgress(int reqType, int iCurCount, long iCurSize, int restTime);

        /// <summary>
        /// Entry points of the native iCloudSyncApi library.
        /// </summary>
        [DllImport("iCloudSyncApi", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetiCloudDataInfo(int type, iCloudApiToDeviceDimInfo dataInfoCallBack);

        [DllImport("iCloudSyncApi", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int iCloudDownData(int type);

        [DllImport("iCloudSyncApi", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCallBackFunc(iCloudApiToDeviceError n, iCloudApiToDeviceProgress c, iCloudApiToDeviceInfo r);

        /// <summary>
        /// Static, so one flag is shared by every instance; OnWork clears it and the end callback
        /// sets it.
        /// </summary>
        public static bool DownloadCompleted = false;
        /// <summary>
        /// Request codes still pending; the end callback removes each one as it finishes.
        /// </summary>
        List<int> downList;
        /// <summary>
        /// Number of requests started in this run and the divisor for percent progress; it is
        /// nonzero whenever downList received a code.
        /// </summary>
        int ToalCount = 0;
        /// <summary>
        /// Progress counter used only when a single request runs.
        /// </summary>
        int SingerPross = 0;
        private iCloudApiToDeviceProgress icloudprogressChanged;
        private iCloudApiToDeviceError icloudResult;
        private iCloudApiToDeviceInfo icloudDeviceInfo;
        /// <summary>
        /// Reused for every callback; each one overwrites its fields before raising
        /// StepProgressChanged.
        /// </summary>
        DownloadProcessInfo downloadProcessInfo;
    }
}
