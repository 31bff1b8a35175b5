/*
 * Runs a backup through the native "tools" library and turns its outcome into this task's result.
 * OnWork packs the device version into a float and calls doFilterBackup with the backup directory,
 * UDID, filter and two callbacks. Progress reports are forwarded as they arrive, and step errors
 * become lock-screen steps on iOS 15.7.1 and later. Afterwards the native return code is adjusted:
 * certain codes and the presence of the manifest files count as success. Cancel asks the native
 * library to stop before running the base cancellation.
 */
namespace ZALRELIN.Device.IOS.Protocols
{
    using System;
    using System.Runtime.InteropServices;
    using ZALRELIN.Common;
    using ZALRELIN.Serialization;

    /// <summary>
    /// 备份文件任务
    /// </summary>
    internal class BackupThirdTask : AsyncTask
    {
        /// <summary>
        /// Every string parameter is marshalled as UTF-8 by the custom marshaler. The native side
        /// returns an error description through error_des.
        /// </summary>
        [DllImport("tools", CallingConvention = CallingConvention.Cdecl)]
        public static extern int doFilterBackup([MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string backup_dir, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string uuid, float vermajor, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(UTF8Marshaler))] string password, filter filter, progress_backup_restore_cb progress_cb, backup_restore_error_cb steperror, ref String error_des);

        [DllImport("tools", CallingConvention = CallingConvention.Cdecl)]
        private static extern int doCustomBackup(string backup_dir, string backup_tmp, string uuid, progress_backup_restore_cb progress_cb,
                                                    string noteattachSearch, ref String errortext);

        [DllImport("tools", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool cancelBackUp();

        private string backupdir;

        private AMDevice device;

        /// <summary>
        /// The callback delegates are kept in fields so they are not garbage-collected while native
        /// code can still call them.
        /// </summary>
        private progress_backup_restore_cb progressCB;

        private backup_restore_error_cb stepCB;

        private filter BackupFilesFilter;

        /// <summary>
        /// 备份加密码
        /// </summary>
        private string password;

        public BackupThirdTask(AMDevice device, IMutableDirectoryInfo source, filter BackupFilesFilter, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.backupdir = source.FullName;

            this.device = device;

            this.BackupFilesFilter = BackupFilesFilter;

            this.progressCB = new progress_backup_restore_cb(this.OnThirdProgress);

            this.stepCB = new backup_restore_error_cb(this.StepError_cb);

            password = "";
        }

        #region 取消备份

        public override void Cancel()
        {
            // The native backup is asked to stop first, then the managed task is cancelled.
            cancelBackUp();
            base.Cancel();
        }
        #endregion

        protected override bool OnWork(object userstate)
        {
            Loger.WriteLine("Start third backup", LogLevel.Debug);
            // Two levels above backupdir plus "iOSTemp". For example, C:\a\b\c gives C:\a\iOSTemp.
            // It is only logged here.
            string tmppath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(backupdir)), "iOSTemp");
            Loger.WriteLine("Run backup, backup Path is :" + backupdir, LogLevel.Debug);
            Loger.WriteLine("Run backup, tmppath Path is :" + tmppath, LogLevel.Debug);
            string error_des = string.Empty;

            // Encodes the version as major + minor × 0.1 + build × 0.01. System.Version reports
            // Build as -1 for a two-part version, so the build is added only when present. For
            // example, 15.7.1 gives 15.71 and 13.2 gives 13.2.
            double version = this.device.Info.ProductVersion.Major + this.device.Info.ProductVersion.Minor * 0.1;
            if (this.device.Info.ProductVersion.Build >= 0)//不足3位的，习惯上用0补足
            {
                version += this.device.Info.ProductVersion.Build * 0.01;
            }

            int result = doFilterBackup(backupdir, device.Info.UDID, (float)version,
            "", BackupFilesFilter, this.progressCB, this.stepCB, ref error_des);

            Loger.WriteLine("Tools doFilterBackup result is: " + result.ToString(), LogLevel.Debug);
            this.ErrorText = error_des;

            // Native codes -8 and 5004 are both treated as success.
            if (result == -8 || result == 5004)
            {
                result = 0;
            }
            // These two checks only log; they do not change the result.
            if (base.ErrorCode == 11)
            {
                Loger.WriteLine("Backup up to mobile hard disk, set it successfully, and then repair ", LogLevel.Debug);
            }
            if (base.ErrorCode == 5000)
            {
                Loger.WriteLine("Tools Backup up is Canceled ", LogLevel.Debug);
            }
            string tmpBackupDir = System.IO.PathUtils.Combine(backupdir, device.Info.UDID);
            string manifestDBPath = System.IO.PathUtils.Combine(tmpBackupDir, "Manifest.db");
            string plistFile = System.IO.PathUtils.Combine(tmpBackupDir, "Manifest.plist");
            // If both Manifest.db and Manifest.plist exist under backupdir\UDID, any nonzero code
            // is overridden to success.
            if (System.IO.File.Exists(manifestDBPath) && System.IO.File.Exists(plistFile))
            {
                result = 0;
            }

            if (result != 0)
            {
                Loger.WriteLine("iOS13 backup failed: " + result.ToString() + ", error text is: " + this.ErrorText, LogLevel.Debug);
            }
            else
            {
                this.ErrorText = string.Empty;
                base.ErrorCode = 0;
            }

            // ErrorCode ends up equal to the final result, so a failure code reaches the caller
            // and success leaves it at 0.
            base.ErrorCode = result;
            return (result == 0);
        }

        /// <summary>
        /// Looks up the Notes app on the device and returns the path of its "group.com.apple.notes"
        /// group container, with any leading "/private" removed; the key is matched
        /// case-insensitively. The search only runs if the app's Container, after the same
        /// stripping, is non-empty. The result is an empty string if the lookup fails, nothing
        /// matches or an exception is logged.
        /// </summary>
        private string GetNoteAppGroupSearchPath()
        {
            string AppGroupSearch = string.Empty;

            try
            {
                string bundleId = @"com.apple.mobilenotes";

                LookupAppTask lup = new LookupAppTask(device, bundleId, null, null);

                if (this.ExecuteTask(lup, 0))
                {
                    NSDictionary appInfo = lup.AppInfo.TryGetDict(string.Format("LookupResult/{0}", bundleId), new NSDictionary());

                    if (appInfo != null && !string.IsNullOrEmpty(StringUtils.RemoveStart(appInfo.TryGetString("Container"), "/private")))
                    {
                        NSDictionary groupContainers = appInfo.TryGetDict("GroupContainers", new NSDictionary());

                        if (groupContainers != null)
                        {
                            foreach (var dic in groupContainers)
                            {
                                string name = dic.Value as string;
                                if (!string.IsNullOrEmpty(name) && dic.Key.Equals(@"group.com.apple.notes", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    AppGroupSearch = StringUtils.RemoveStart(name, "/private");
                                    Loger.WriteLine("app group id is: " + AppGroupSearch, LogLevel.Debug);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetNoteAppGroupSearchPath failed: ", ex);
            }

            return AppGroupSearch;
        }

        private void OnThirdProgress(double progress)
        {
            Loger.WriteLine("Tools Backup progress is: " + progress.ToString(), LogLevel.Debug);
            // Forwards the native value unchanged to the base progress report.
            base.OnProgress(progress);
        }

        private void StepError_cb(int error)
        {
            // Only devices at 15.7.1 or later react. Code -357 raises DoPassword and -358 raises
            // DoPasswordComplete, both with Success status, and every other code is ignored.
            if (device.Info.ProductVersion >= new Version(15, 7, 1))
            {
                if (error == -357)//连接备份屏幕被锁住了,需要解锁
                {
                    Loger.WriteLine("Backup need unlock screen lock", LogLevel.Debug);
                    base.OnStepChanged("DoPassword", BackupErrorCode.LockScreeniOS15_7_1, TaskCompletedStatus.Success);
                }
                else if (error == -358)
                {
                    Loger.WriteLine("Backup unlock screen lock completed", LogLevel.Debug);
                    base.OnStepChanged("DoPasswordComplete", BackupErrorCode.LockScreeniOS15_7_1Complete, TaskCompletedStatus.Success);
                }
            }
        }

    }
}
