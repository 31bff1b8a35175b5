/*
 * Installs an APK on an Android device by pushing it to a temporary folder on the device, running
 * the shell installer on it and deleting the pushed copy, for up to four passes. A pass uses
 * /data/local/tmp/ when, on the first pass, /data has at least twice the package size free, else
 * /sdcard/tmp/ when /sdcard has that room, switching installMedia to SD. A failed install off SD
 * is retried once from the SD folder. ErrorCode then steers the loop: a storage shortage clears
 * the folder and waits, while a confirmation code or a user cancel ends it with a step event.
 * ParseCmdArgs turns install arguments into the path, media and options the constructor takes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Timers;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
    // 1. Check free space in DATA_DEST firstly
    // 2. If no free space, check free space in SD_DEST for second
    // 3. If no free space is SD_DEST, use DATA_DEST and check the Deice Error Code to prompt the insufficient storage 
    //    to user
    internal class ADBInstallTask : AsyncReadLineTask
    {
        private string deviceSn;
        private IFileProvider source;

        private AndroidAppInstallMedia installMedia;
        private AndroidAppInstallOptions options;
        private const string DATA_DEST = "/data/local/tmp/";
        private const string SD_DEST = "/sdcard/tmp/";
        public ADBInstallTask(string deviceSn, IFileProvider source, AndroidAppInstallMedia installMedia, AndroidAppInstallOptions options,
            SyncCompletedHandler completed, Object userState)
            : base(completed, userState)
        {
            this.deviceSn = deviceSn;
            this.source = source;
            this.installMedia = installMedia;
            this.options = options;
        }

        protected override bool OnWork(object workUserState)
        {
            var ret = false;
            // ToString("B") wraps the GUID in braces; the same file name is reused on every pass
            // and for the SD retry.
            var remotePath = Guid.NewGuid().ToString("B") + ".apk";
            // remoteDir keeps its value between passes; while it is empty nothing is pushed, which
            // happens on a pass where the /sdcard query fails before any folder was chosen.
            var remoteDir = "";

            var isFirst = true;
            var count = 0;
            // count rises on a storage shortage and on any unhandled outcome, so at most four
            // passes run; success, cancellation, a confirmation code or code 5 end the loop
            // sooner.
            while (!this.IsCancelled && !ret && count < 4)
            {
                var statFs = new ADBStorageInfoTask(deviceSn, "/data", null, null);
                // The /data query runs only on the first pass; later passes go straight to the
                // /sdcard check. The factor 2 asks for twice the package size, so a 30 MB package
                // needs 60 MB free.
                if (count == 0 && ExecuteTask(statFs) && statFs.Free >= this.source.Length * 2)
                {
                    remoteDir = DATA_DEST;
                }
                else
                {
                    if (statFs.IsSuccessCompleted)
                    {
                        Loger.WriteLine("/data/local/tmp No enough free space.", LogLevel.Error);
                    }

                    statFs = new ADBStorageInfoTask(deviceSn, "/sdcard", null, null);
                    if (ExecuteTask(statFs))
                    {
                        if (statFs.Free >= source.Length * 2)
                        {
                            remoteDir = SD_DEST;
                            this.installMedia = AndroidAppInstallMedia.SD;
                        }
                        else
                        {
                            if (statFs.IsSuccessCompleted)
                            {
                                Loger.WriteLine("/sdcard/tmp No enough free space.", LogLevel.Error);
                            }


                            // With neither location roomy enough the install is still tried on
                            // /data, with ErrorCode InsufficientStorage set so the loop reports it.
                            remoteDir = DATA_DEST;
                            this.ErrorCode = (int)AndroidAppInstallErrorCode.InsufficientStorage;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(remoteDir))
                {
                    var remoteFile = UnixPath.Combine(remoteDir, remotePath);
                    var pushTask = new ADBPushFileTask(this.deviceSn, this.source, remoteFile,false, null, null);
                    if (ExecuteTask(pushTask, "Send", 0, 0.9))
                    {
                        var instTask = new ADBShellInstallTask(this.deviceSn, remoteFile, this.installMedia, this.options, null, null);
                        ret = ExecuteTask(instTask, "Install", 0, 0.1);
                        // With ErrorCode 4 the pushed package is left on the device; otherwise it
                        // is deleted, and a failed delete is only logged.
                        if (this.ErrorCode != 4) //Not confirm
                        {
                            var delTask = new ADBDeleteFileTask(deviceSn, remoteFile, null, null);
                            if (!ExecuteTask(delTask))
                            {
                                Loger.WriteLine("Clear app cache file error: " + delTask.ErrorText, LogLevel.Error);
                            }
                        }
                        
                        if (!ret)
                        {
                            Loger.WriteLine("Install app error: " + instTask.ErrorText, LogLevel.Error);
                            // The SD retry runs once, only when the failed attempt was not already
                            // on SD and ErrorCode is neither 6 nor 4; its push result is not
                            // checked, and the retried install alone decides ret.
                            if (this.installMedia != AndroidAppInstallMedia.SD && this.ErrorCode != 6 && this.ErrorCode != 4)
                            {
                                remoteDir = SD_DEST;
                                this.installMedia = AndroidAppInstallMedia.SD;
                                remoteFile = UnixPath.Combine(remoteDir, remotePath);
                                pushTask = new ADBPushFileTask(this.deviceSn, this.source, remoteFile, false, null, null);
                                ExecuteTask(pushTask, "Send", 0, 0.9);
                                instTask = new ADBShellInstallTask(this.deviceSn, remoteFile, this.installMedia, this.options, null, null);
                                ret = ExecuteTask(instTask, "Install", 0, 0.1);
                                if (!ret)
                                {
                                    Loger.WriteLine("Install app error in sd : " + instTask.ErrorText, LogLevel.Error);
                                }


                                var delTask = new ADBDeleteFileTask(deviceSn, remoteFile, null, null);
                                if (!ExecuteTask(delTask))
                                {
                                    Loger.WriteLine("Clear app cache file error: " + delTask.ErrorText, LogLevel.Error);
                                }
                            }
                        }
                    }
                    else if (statFs.IsSuccessCompleted && statFs.Free < source.Length * 2)
                    {
                        // The failed push's own error gives way to the lack of room found above.
                        this.ErrorCode = (int)AndroidAppInstallErrorCode.InsufficientStorage;
                    }
                }

                // On a storage shortage the step event is raised and count advances; only on the
                // first shortage is the folder emptied with rm -rf on remoteDir followed by *,
                // removing every file there and not only this package, before a 3-second pause and
                // another pass.
                if (!ret && this.ErrorCode == (int)AndroidAppInstallErrorCode.InsufficientStorage)
                {
                    var retryStep = new AsyncTaskStepEventArgs(this, null, "InsufficientStorage", AndroidAppInstallStep.InsufficientStorage);
                    this.OnStepChanged(retryStep);
                    count++;

                    if (isFirst)
                    {
                        isFirst = false;

                        this.ExecuteTask(new ADBCmdRequestTask(this.deviceSn, string.Format("shell rm -rf {0}*", remoteDir), null, null));
                    }

                    base.Sleep(3 * 1000);
                    
                }
                else if (this.ErrorCode == 32 || this.ErrorCode == 4) //The installation process requires confirmation Or Not Confirm by user
                {
                    var confirmStep = new AsyncTaskStepEventArgs(this, null, "ConfirmInstall", AndroidAppInstallStep.Confirm);
                    this.OnStepChanged(confirmStep);

                    // The loop ends here either way; the 3-second pause happens only when the task
                    // was not cancelled.
                    if (this.IsCancelled)
                    {
                        break;
                    }
                    else
                    {
                        base.Sleep(3 * 1000);
                        break;
                    }
                }
                else if (this.ErrorCode == 5)
                {
                    // Code 5 raises the canceled-by-user step and ends the loop without another
                    // pass.
                    var cancelStep = new AsyncTaskStepEventArgs(this, null, "InstallCanceledByUser", AndroidAppInstallStep.InstallCanceledByUser);
                    this.OnStepChanged(cancelStep);
                    break;
                }
                else
                {
                    // Any other outcome, success included, counts as a pass; a success then ends
                    // the loop through ret.
                    count++;
                }
            }

            return ret;
        }

        /// <summary>
        /// Skips args[0] and reads the rest in order, matching flags case-insensitively: -l, -t and
        /// -i are ignored, -s and -f set the media with the last one winning, and -r, -d and -g add
        /// option flags. Any other argument ending in .apk, with surrounding double quotes removed,
        /// becomes localPath, so the last such path wins; anything else is ignored. For {"install",
        /// "-r", "-S", "\"app.apk\""} the result is app.apk, SD and Overwrite.
        /// </summary>
        public static void ParseCmdArgs(string[] args, out string localPath, out AndroidAppInstallMedia installMedia, out AndroidAppInstallOptions options)
        {
            installMedia = AndroidAppInstallMedia.Auto;
            options = AndroidAppInstallOptions.None;
            localPath = string.Empty;
            for (var i = 1; i < args.Length; i++)
            {
                var arg = args[i];
                switch (arg.ToLower())
                {
                    case "-l":
                    case "-t":
                    case "-i":
                        continue;
                    case "-s":
                        installMedia = AndroidAppInstallMedia.SD;
                        continue;
                    case "-f":
                        installMedia = AndroidAppInstallMedia.Memory;
                        continue;
                    case "-r":
                        options |= AndroidAppInstallOptions.Overwrite;
                        continue;
                    case "-d":
                        options |= AndroidAppInstallOptions.AllowDowngrade;
                        continue;
                    case "-g":
                        options |= AndroidAppInstallOptions.GrandAllPermissions;
                        continue;
                }

                // Quotes are stripped only from arguments longer than two characters, so a bare
                // pair of quotes stays as it is.
                if (arg.Length > 2 && arg[0] == '\"' && arg[arg.Length - 1] == '\"')
                {
                    arg = arg.Substring(1, arg.Length - 2);
                }

                if (arg.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
                {
                    localPath = arg;
                    continue;
                }
                continue;
            }
        }

    }
}
