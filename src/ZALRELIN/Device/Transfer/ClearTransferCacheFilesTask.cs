/*
 * Deletes the transfer and iOS backup and restore cache directories named in the working-directory
 * configuration, plus several extra temporary folders on Android. Returns false when any deletion
 * reports failure. An unexpected exception is only logged and keeps the result reached so far.
 */
using System;
using System.IO;
using System.Linq;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Transfer
{
    class ClearTransferCacheFilesTask : AsyncTask
    {
        public ClearTransferCacheFilesTask(TransferClearCacheFilesOptions options, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.options = options;
        }

        TransferClearCacheFilesOptions options;

        protected override bool OnWork(object workUserState)
        {
            bool result = true;

            try
            {
                Loger.WriteLine("Start clear cache====================", LogLevel.All);

                BaseConfig.WorkingDirectorySection section = BaseConfig.Instance.WorkingDirectory;
                string workingDir = BaseConfig.Instance.WorkingDirectory.RootPath;

                result &= SafeDeleteDir(section.TransferCachePath);
                result &= SafeDeleteDir(section.DefaultIOSBackupFolder);
                result &= SafeDeleteDir(section.LastIOSBackupCacheFolder);
                result &= SafeDeleteDir(section.DefaultIOSRestoreFolder);
                result &= SafeDeleteDir(section.iCloudBackupFolder);
                result &= SafeDeleteDir(section.iOSCachePath);
                if (OSUtils.IsAndroid)
                {
                    string tmpForCloud = Path.Combine(workingDir, "Working");
                    result &= SafeDeleteDir(tmpForCloud);
                    string tmpForBackup = Path.Combine(workingDir, "WS_iCloud_Backup");
                    result &= SafeDeleteDir(tmpForBackup);

                    // An absolute sdcard path, cleared as well as the two folders under the
                    // working directory.
                    string tmpForRestore = "/sdcard/WS_iCloud_Backup";
                    result &= SafeDeleteDir(tmpForRestore);

                    // The "sync" subfolder of the current iCloud user folder is deleted only when
                    // deleting the whole user folder fails.
                    if (!string.IsNullOrEmpty(BaseConfig.Instance.WorkingDirectory.iCloudCurrUserFolder)
                        && !SafeDeleteDir(BaseConfig.Instance.WorkingDirectory.iCloudCurrUserFolder))
                    {
                        string iCloudArchives = Path.Combine(BaseConfig.Instance.WorkingDirectory.iCloudCurrUserFolder, "sync");
                        result &= SafeDeleteDir(iCloudArchives);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("ClearTransferCacheFilesTask failed: ", ex);
            }

            Loger.WriteLine("End clear cache====================", LogLevel.All);

            return result;
        }

        /// <summary>
        /// Returns true for an empty path, for a directory that does not exist and after a logged
        /// exception. Only a false result from SafeDelete makes it return false.
        /// </summary>
        bool SafeDeleteDir(string path)
        {
            try
            {

                if (!string.IsNullOrEmpty(path))
                {
                    MutableDirectoryInfo dir = new MutableDirectoryInfo(path);
                    if (dir.Exists)
                    {
                        Loger.Trace(string.Format("Transfer clear cache dir {0}", path));
                        bool result = dir.SafeDelete(true);
                        Loger.Trace(result ? "ok" : "failure");
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("SafeDeleteDir failed: " + path, ex);
            }

            return true;
        }
      
    }
}
