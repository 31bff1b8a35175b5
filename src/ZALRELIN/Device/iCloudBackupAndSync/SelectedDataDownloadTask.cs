#region Using Directives

using ZALRELIN.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

#endregion

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// iCloudデータダウンロードService
    /// </summary>
    class SelectedDataDownloadTask : AsyncTask
    {
        #region DllImport methods

        /// <summary>
        /// データ数、サイズ、推定時間取得
        /// </summary>
        /// <param name="type"></param>
        /// <param name="dataInfoCallBack"></param>
        /// <returns></returns>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int GetiCloudDataInfo(int type, iCloudApiToDeviceDimInfo dataInfoCallBack);

        /// <summary>
        /// iCloudからデータをダウンロードするInterface
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int iCloudDownData(int type);

        /// <summary>
        /// ダウンロードの指定ファイル
        /// </summary>
        /// <param name="data"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int SetSelectedSet(ref IntPtr data, int size);

        /// <summary>
        /// ダウンロードの指定ファイルをClear
        /// </summary>
        /// <returns></returns>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern int ClearSelectedSet();

        /// <summary>
        /// 各CallBackを設定する
        /// </summary>
        /// <param name="n">ダウンロード失敗時のCallBack</param>
        /// <param name="c">ダウンロードプロセスのCallBack</param>
        /// <param name="r">データ数、サイズ、推定時間のCallBack</param>
        [DllImport("iCloudSyncApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        public static extern void SetCallBackFunc(iCloudApiToDeviceError n, iCloudApiToDeviceProgress c, iCloudApiToDeviceInfo r);
        /// <summary>
        /// ダウンロードの現在進捗状況を返すインタフェース
        /// </summary>
        /// <param name="reqType">ダウンロードDataType</param>
        /// <param name="iCurCount">ダウンロードデータ数</param>
        /// <param name="iCurSize">ダウンロードしたサイズ</param>
        /// <param name="restTime">データ数、サイズ、推定時間</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceProgress(int reqType, int iCurCount, long iCurSize, int restTime);
        /// <summary>
        /// ダウンロード失敗時のCallBack
        /// </summary>
        /// <param name="reqType">失敗したDataType</param>
        /// <param name="erro">失敗コード</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceError(int reqType, int erro);
        /// <summary>
        /// ダウンロード可能なファイル数やサイズの取得
        /// </summary>
        /// <param name="reqType">TYPE</param>
        /// <param name="count">ファイル数</param>
        /// <param name="totalSize">ファイルのサイズ</param>
        /// <param name="error"></param>
        /// <param name="restTime"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceDimInfo(int reqType, int count, long totalSize, int error, long restTime);
        /// <summary>
        /// 推定時間の取得
        /// </summary>
        /// <param name="reqType">TYPE</param>
        /// <param name="minTime">推定時間</param>
        /// <param name="totalSize">ファイルのサイズ</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void iCloudApiToDeviceInfo(int reqType, int minTime, long totalSize);
        #endregion

        #region <fields>

        private BackupFileInfo backupInfo;
        private iCloudBackupContentTypes selectDownloadType;
        private bool isRealCompleted = false;
        private long totalSize;
        private bool isInitEstime = false;
        private long syncPhotoCount;
        private iCloudApiToDeviceProgress icloudprogressChanged;
        private iCloudApiToDeviceError icloudResult;
        private iCloudApiToDeviceInfo icloudDeviceInfo;
        private DownloadProcessInfo downloadProcessInfo;
        /// <summary>
        /// ダウンロード変数
        /// </summary>
        private List<int> downList;
        /// <summary>
        /// ダウンロードページ数
        /// </summary>
        private int ToalCount;
        /// <summary>
        /// ダウンロードパーセント
        /// </summary>
        private int SingerPross;
        /// <summary>
        /// ダウンロードに設定した写真のID配列
        /// </summary>
        private string[] IDArray;

        /// <summary>
        /// ダウンロードステータス
        /// </summary>
        public static Boolean DownloadCompleted = false;

        /// <summary>
        /// 画像ダウンロードステータス変数
        /// </summary>
        private static object lockobj = new object();

        /// <summary>
        /// ダウンロードのイベントハンドラ
        /// </summary>
        public event IAsyncTaskStepProgressChangedEventHandler StepProgressChanged;
        #endregion
        #region <ctor>

        /// <summary>
        /// SelectedDataDownloadTask
        /// </summary>
        /// <param name="backupInfo"></param>
        /// <param name="selectDownloadType"></param>
        /// <param name="IDArray"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        public SelectedDataDownloadTask(BackupFileInfo backupInfo, iCloudBackupContentTypes selectDownloadType, string[] IDArray,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.backupInfo = backupInfo;
            // Selecting camera photos or camera videos also adds Photos, since the native download
            // is only started per content type and Photos is the type that covers them.
            if ((iCloudBackupContentTypes.CameraPhotos == (selectDownloadType & iCloudBackupContentTypes.CameraPhotos))
                || (iCloudBackupContentTypes.CameraVideos == (selectDownloadType & iCloudBackupContentTypes.CameraVideos)))
            {
                this.selectDownloadType = selectDownloadType | iCloudBackupContentTypes.Photos;
            }
            else
            {
                this.selectDownloadType = selectDownloadType;
            }
            this.icloudprogressChanged = new iCloudApiToDeviceProgress(iCloudApiToDeviceProgressLocal);
            this.icloudResult = new iCloudApiToDeviceError(iCloudApiToDeviceErrorLocal);
            this.icloudDeviceInfo = new iCloudApiToDeviceInfo(iCloudApiToDeviceInfoLocal);
            this.downList = new List<int>();
            this.downloadProcessInfo = new DownloadProcessInfo();
            this.IDArray = IDArray;
        }
        #endregion

        #region <methods>
        /// <summary>
        /// Work Method
        /// </summary>
        /// <param name="workUserState"></param>
        /// <returns></returns>
        protected override bool OnWork(object workUserState)
        {
            //Load account settings & create download list
            Trace.WriteLine("<SelectedDataDownload> Select download type: " + this.selectDownloadType.ToString());
            downList.Clear();
            ToalCount = 0;
            DownloadCompleted = false;
            SingerPross = 0;

            //WEB ログアウトAPI
            iCloudLoginTask.StopDown(31);
            // The stored web session is treated as stale after 20 minutes. It is renewed before
            // any download starts, and a failed re-login ends the task as failed.
            if (System.DateTime.Now.Subtract(iCloudBackupAndSyncManager.LoginTime).TotalMinutes - 20 > 0)
            {
                //WEB ログインAPI
                if (0 != iCloudLoginTask.iCloudWebLogin(iCloudBackupAndSyncManager.LoginAccountId, iCloudBackupAndSyncManager.LoginPassword, "", 0))
                {
                    return false;
                }
                else
                {
                    // LoginTime is reset only after a successful login, so the next run measures
                    // the 20 minutes from this session.
                    iCloudBackupAndSyncManager.LoginTime = System.DateTime.Now;
                }
            }
            // Callbacks must be registered before the first iCloudDownData call so that no
            // progress or result for these requests is missed. The delegates are held in fields so
            // the garbage collector does not free them while the native code still holds them.
            SetCallBackFunc(icloudResult, icloudprogressChanged, icloudDeviceInfo);

            if (CanContinue)
            {
                if (iCloudBackupContentTypes.Notes == (this.selectDownloadType & iCloudBackupContentTypes.Notes))
                {
                    // The numbers passed to iCloudDownData are the same codes that GetContentTypes
                    // maps back from reqType in the callbacks. Both places must change together.
                    downList.Add(8);
                    ToalCount++;
                    iCloudDownData(8);
                }

                if (iCloudBackupContentTypes.Calendar == (this.selectDownloadType & iCloudBackupContentTypes.Calendar))
                {
                    downList.Add(2);
                    ToalCount++;
                    iCloudDownData(2);
                }

                if (iCloudBackupContentTypes.Reminders == (this.selectDownloadType & iCloudBackupContentTypes.Reminders))
                {
                    downList.Add(16);
                    ToalCount++;
                    iCloudDownData(16);
                }

                if (iCloudBackupContentTypes.Photos == (this.selectDownloadType & iCloudBackupContentTypes.Photos))
                {
                    // A non-empty ID list limits the photo download to those items. With no IDs
                    // the whole Photos type is requested.
                    if (IDArray != null && IDArray.Length != 0)
                    {
                        IntPtr[] nPtrs = new IntPtr[IDArray.Length];
                        for (int i = 0; i < IDArray.Length; i++)
                        {
                            // Each string is copied to unmanaged ANSI memory for the native call.
                            // The shown code never frees these copies.
                            IntPtr intPtr = Marshal.StringToHGlobalAnsi(IDArray[i]);
                            nPtrs[i] = intPtr;
                        }
                        Trace.WriteLine("<SelectedDataDownload> SetSelectedSet start.");
                        // Passing the first element by ref hands the native side the start of the
                        // contiguous pointer array together with its length.
                        SetSelectedSet(ref nPtrs[0], nPtrs.Length);
                        Trace.WriteLine("<SelectedDataDownload> SetSelectedSet end.");
                    }
                    downList.Add(4);
                    ToalCount++;
                    iCloudDownData(4);
                }

                if (iCloudBackupContentTypes.Contacts == (this.selectDownloadType & iCloudBackupContentTypes.Contacts))
                {
                    downList.Add(1);
                    ToalCount++;
                    iCloudDownData(1);
                }
            }
            //ダウンロードを行うデータがない場合は終了
            if (0 == downList.Count)
            {
                return true;
            }

            // Polls every 500 ms until the error/result callback has removed every requested type,
            // or until the task is cancelled or stopped.
            while (CanContinue)
            {
                Thread.Sleep(500);
                if (DownloadCompleted)
                {
                    // isRealCompleted tells Complete that every type actually reported back, so
                    // the finished download is recorded.
                    isRealCompleted = true;
                    break;
                }
            }
            if (0 != ErrorCode)
            {
                return false;
            }
            return true;
        }


        public void iCloudApiToDeviceErrorLocal(Int32 reqType, Int32 erro)
        {
            if (downList.Contains(reqType))
            {
                downList.Remove(reqType);
                // Progress is the share of requested types that have reported back, as a
                // percentage. Example: 3 requested and 2 reported gives (3 - 1) * 100 / 3 = 66.
                // ToalCount is at least 1 here, because a type is only in downList after ToalCount
                // was incremented for it.
                OnProgress((ToalCount - downList.Count) * 100 / ToalCount);
                this.downloadProcessInfo.DownloadDateType = GetContentTypes(reqType);
                this.downloadProcessInfo.ErrorType = erro;
                if (erro == 0)
                {
                    this.downloadProcessInfo.CompleteFlg = true;
                }
                else
                {
                    this.downloadProcessInfo.CompleteFlg = false;
                }
                if (0 != erro)
                {
                    ErrorCode = erro;
                }
                IAsyncTaskStepProgressChangedEventHandler progress = this.StepProgressChanged;
                // Non-photo types send their completion with no photo data. The Photos completion
                // also clears the ID selection and attaches the refreshed photo list.
                if (downloadProcessInfo.DownloadDateType != iCloudBackupContentTypes.Photos)
                {
                    if (progress != null)
                    {
                        progress(
                            this.downloadProcessInfo,
                            new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0d, null));
                    }
                }
                else
                {
                    if (IDArray != null && IDArray.Length != 0)
                    {
                        Trace.WriteLine("<SelectedDataDownload> ClearSelectedSet start.");
                        // The selection is cleared only when one was set in OnWork, so a later
                        // Photos request does not inherit these IDs.
                        ClearSelectedSet();
                        Trace.WriteLine("<SelectedDataDownload> ClearSelectedSet end.");
                    }
                    PhotoManager pm = (PhotoManager)backupInfo.Device.PhotoManager;
                    if (progress != null && pm != null)
                    {
                        progress(
                            this.downloadProcessInfo,
                            new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0d, pm.UpdatePhoto()));
                    }
                }
            }
            // This runs even for a reqType that was never requested or was already removed, so a
            // late or repeated callback after the last type still leaves DownloadCompleted true.
            if (0 == downList.Count)
            {
                DownloadCompleted = true;
            }
            Trace.WriteLine(string.Format("iCloudApiToDeviceErrorLocal:{0},{1}", reqType, erro));
            // ErrorCode is set by every failing callback, including ones for types not in
            // downList; a later success does not clear an earlier failure.
            if (0 != erro)
            {
                ErrorCode = erro;
            }
            // Code 710 stops all remaining downloads at once and fires a failed completion instead
            // of waiting for the other types to report.
            if (710 == erro && CanContinue)
            {
                FilureToStop();
            }
        }
        public void iCloudApiToDeviceDimInfoCallBack(Int32 reqType, Int32 count, long totalSize, Int32 error, long restTime)
        {
            Trace.WriteLine(string.Format("iCloudApiToDeviceDimInfo:{0},{1},{2},{3},{4}", reqType, count, totalSize, error, restTime));
            this.downloadProcessInfo.Total = count;
            this.downloadProcessInfo.TotalSize = totalSize;
            downloadProcessInfo.CompleteFlg = false;
            IAsyncTaskStepProgressChangedEventHandler progress = this.StepProgressChanged;
            downloadProcessInfo.DownloadDateType = iCloudBackupContentTypes.Photos;
            if (progress != null)
            {
                progress(
                    this.downloadProcessInfo,
                    new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0d, null));
            }
        }
        /// <summary>
        /// The iCurCount of the last photo update sent, used to skip repeated updates for the same
        /// count. -1 means none has been sent yet.
        /// </summary>
        int index = -1;
        public void iCloudApiToDeviceProgressLocal(Int32 reqType, Int32 iCurCount, Int64 iCurSize, Int32 restTime)
        {
            // The native library may call back on its own threads, and lockobj is static, so
            // progress handling is serialised across every instance of this task.
            lock (lockobj)
            {
                Trace.WriteLine(string.Format("iCloudApiToDeviceProgressLocal :{0},{1},{2},{3}\n",
                  reqType.ToString(), iCurCount.ToString(), iCurSize.ToString(), restTime.ToString()));
                // With a single requested type there is no per-type step to show, so each progress
                // callback moves the bar by one until it passes 80. The last type's callback in
                // iCloudApiToDeviceErrorLocal then sets it to 100.
                if (1 == ToalCount && !DownloadCompleted)
                {
                    if (80 >= SingerPross)
                    {
                        SingerPross++;
                    }
                    this.OnProgress(SingerPross);
                }
                this.downloadProcessInfo.DownloadDateType = this.GetContentTypes(reqType);
                this.downloadProcessInfo.DataCount = iCurCount;

                if (downloadProcessInfo.DownloadDateType == iCloudBackupContentTypes.Photos)
                {
                    // Photos get the completed-types share plus DataCount / Total added on top.
                    // The integer division makes that fraction 0 until every photo is counted.
                    // Example: 2 of 3 types done with 50 of 100 photos gives 66 + 0 = 66. The
                    // Total check avoids dividing by zero before a size callback has set it.
                    if (this.downloadProcessInfo.Total != 0)
                        OnProgress((ToalCount - downList.Count) * 100 / ToalCount + (Int32)(((float)this.downloadProcessInfo.DataCount)) / (this.downloadProcessInfo.Total));
                    // A new photo list is pushed only when the count changed since the last push,
                    // or when restTime is 0, so repeated callbacks for the same count do not
                    // rebuild the list.
                    if ((index != iCurCount && restTime != 0) || restTime == 0)
                    {
                        PhotoManager pm = (PhotoManager)backupInfo.Device.PhotoManager;
                        IAsyncTaskStepProgressChangedEventHandler progress = this.StepProgressChanged;
                        if (progress != null)
                        {
                            progress(
                                this.downloadProcessInfo,
                                new AsyncTaskStepProgressChangedEventArgs(this, string.Empty, downloadProcessInfo.DownloadDateType, 0d, pm.UpdatePhoto()));
                        }
                        index = iCurCount;
                    }
                }
            }
        }
        public void iCloudApiToDeviceInfoLocal(Int32 reqType, Int32 minTime, long totalSize)
        {
        }

        /// <summary>
        /// データ数、サイズ、推定時間を出力する
        /// </summary>
        public static void iCloudApiToDeviceDimInfoLocal(Int32 reqType, Int32 count, long totalSize, Int32 error, Int32 restTime)
        {
            Console.WriteLine("iCloudApiToDeviceDimInfoLocal:{0},{1},{2},{3},{4}\n", reqType, count, totalSize, error, restTime);
        }

        /// <summary>
        ///ダウンロードディレクトリをクリアする
        /// </summary>
        private void ClearDownloadDir()
        {
            // The "sync" folder sits two directory levels above the backup file path. It is
            // deleted and then recreated empty.
            String pathdsy = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(backupInfo.FilePath)), "sync");
            try
            {
                if (Directory.Exists(pathdsy))
                {
                    Directory.Delete(pathdsy, true);
                }
                if (!Directory.Exists(pathdsy))
                {
                    DirectoryInfo di = Directory.CreateDirectory(pathdsy);
                    if (di.Exists)
                    {
                        Loger.Info("<iCloudBackupAndSync> CreateDirectory:" + pathdsy);
                    }
                }
            }
            catch (Exception e)
            {
                Loger.Info("<iCloudBackupAndSync> delete path error:" + e.Message);
            }
        }

        /// <summary>
        ///ダウンロードStatusを判断する
        /// </summary>
        /// <param name="reqType"></param>
        /// <returns></returns>
        private iCloudBackupContentTypes GetContentTypes(int reqType)
        {
            // Any code that is not a known type maps to None, which never matches Photos, so it
            // takes the non-photo path.
            iCloudBackupContentTypes ret = iCloudBackupContentTypes.None;
            switch (reqType)
            {
                case (4):
                    ret = iCloudBackupContentTypes.Photos;
                    break;
                case (8):
                    ret = iCloudBackupContentTypes.Notes;
                    break;
                case (1):
                    ret = iCloudBackupContentTypes.Contacts;
                    break;
                case (2):
                    ret = iCloudBackupContentTypes.Calendar;
                    break;
                case (16):
                    ret = iCloudBackupContentTypes.Reminders;
                    break;
                default:
                    ret = iCloudBackupContentTypes.None;
                    break;
            }
            return ret;
        }

        /// <summary>
        ///ダウンロード失敗時に強制終了
        /// </summary>
        private void FilureToStop()
        {
            iCloudLoginTask.StopDown(31);
            // Set before FireCompleted so that Complete treats this failed stop as final and
            // records it.
            isRealCompleted = true;
            // Create a completed event
            Result = SyncResult.Failure;
            FireCompleted(false);
        }


        /// <summary>
        /// Cancel sync
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            iCloudLoginTask.StopDown(31);
            // Cancelling marks the backup as not loaded and not downloaded, and saves that record.
            backupInfo.IsSyncLoaded = false;
            if (!Directory.Exists(backupInfo.FilePath))
            {
                Directory.CreateDirectory(backupInfo.FilePath);
            }
            backupInfo.DownloadState = iCloudBackupDownloadState.None;
            DownloadRecord download = new DownloadRecord(backupInfo);
            download.Composited = false;
            download.Save();
        }

        /// <summary>
        /// ダウンロードサイズ更新
        /// </summary>
        private void InitEstime()
        {
            if (!this.isInitEstime)
            {
                this.isInitEstime = true;
                Loger.Trace("<iCloudBackupAndSync> BackupAndSyncDownloadTask totalSize:" + this.totalSize.ToString());
                // Starts the time estimate from the reported total size with a rate of 1048576 (1
                // MiB) and a 5-minute span. isInitEstime makes sure this happens only once per
                // task.
                this.EstimatingInit(this.totalSize,
                    1048576d,
                    TimeSpan.FromMinutes(5));
                this.EstimatingStart();
            }
        }

        private void SyncPhoto_StepChanged(object sender, IAsyncTaskStepEventArgs e)
        {
            if (string.Compare(e.Name, "UpdateSize") == 0)
            {
                // The value is expected as "size|count". A value without '|' throws on index 1,
                // and a failed parse leaves 0 in the field.
                string[] updateSize = ((string)e.Value).Split('|');
                long.TryParse(updateSize[0], out totalSize);
                long.TryParse(updateSize[1], out syncPhotoCount);
                this.InitEstime();
            }
        }
        /// <summary>
        ///ダウンロード終了後の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void Complete(SyncCompletedEventArgs e)
        {
            // The backup is recorded only after a real completion. A cancelled task still
            // completes, and a task that is both completed and cancelled reaches base.Complete
            // twice.
            if (isRealCompleted)
            {
                Loger.Trace("<iCloudBackupAndSync> Complete." + e.Status.ToString());
                backupInfo.IsSyncLoaded = true;
                if (!Directory.Exists(backupInfo.FilePath))
                {
                    Directory.CreateDirectory(backupInfo.FilePath);
                }
                backupInfo.DownloadState = iCloudBackupDownloadState.All; ///ダウンロード完了ステータス
                DownloadRecord download = new DownloadRecord(backupInfo);
                download.Composited = true;
                download.Save();
                base.Complete(e);
            }
            if (this.IsCancelled)
            {
                base.Complete(e);
            }
        }
        #endregion
    }
}
