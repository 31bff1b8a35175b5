using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using ZALRELIN.Common;
using System.Collections.Generic;
namespace ZALRELIN.Device.Transfer
{
    public class RingtonesTransferTask : FileMediaContentTransferTask
    {
        public RingtonesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, Object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Ringtones, options, completed, userState)
        {
            this.Name = WUL.Localization.ML.GetText("INF_BACKUP_RINGTONE", "Ringtones");
        }

        public RingtonesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, Object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState)
        {
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                transferItems = this.sourceDevice.RingtoneManager.Ringtones;
            }

            lock (transferItems.SyncRoot)
            {
                this.Tasks.Clear();
                long totalSize = 0;
                foreach (IRingtone item in transferItems)
                {
                    RingtoneItemTransferTask task = new RingtoneItemTransferTask(sourceDevice, destDevice, item, this.options);
                    this.Tasks.Add(task);
                    totalSize += item.Size;
                }
                this.transferCount = this.Tasks.Count;
                this.transferSize = totalSize;
            }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.RingtoneManager.Ringtones.Count;
            long totalSize = 0;
            foreach (IPlayableMedia item in sourceDevice.RingtoneManager.Ringtones)
            {
                totalSize += item.Size;
            }
            this.contentSize = totalSize;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = this.destDevice.RingtoneManager.Ringtones.Count;
            base.OnPrepareSave(sender, e);
        }

        bool SettingRingtone()
        {
            bool result = true;
            if (destDevice.Settings.SoundSetting!=null)
            {
                var doSetting = false;
                var dms = destDevice as IDeviceMediaScanner;
                foreach (RingtoneItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled) return false;
                    var ringtone = task.DestMedia as IRingtone;
                    if (ringtone != null)
                    {
                        if (dms != null)
                           dms.PerformMediaScanner(ringtone.Path);
                        var tmpPath = ringtone.Path.Replace("/storage/emulated/0", "/sdcard");
                        var strId = Convert.ToString(ringtone.Id);
                        Loger.Trace("<RingtonesTransferTask> SettingRingtone Type:"+ringtone.Type+",tmpPath: " + tmpPath +",strId:" + strId);
                        if ((ringtone.Type & RingtoneType.PhoneRingtone) == RingtoneType.PhoneRingtone)
                        {
                            destDevice.Settings.SoundSetting.CallRingtone = tmpPath;
                            doSetting = true;
                        }
                        if ((ringtone.Type & RingtoneType.Alarm) == RingtoneType.Alarm)
                        {
                            destDevice.Settings.SoundSetting.NotifyRingtone = tmpPath;
                            doSetting = true;
                        }
                    }
                }
                if (doSetting)
                {
                    this.curTask = destDevice.Settings.SoundSetting.Save();
                    if (curTask !=null )
                    result &= base.ExecuteTask((IAsyncTask)curTask,0);
                }
            }
            return result;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;

            IRingtoneManager destRingtoneManager = this.destDevice.RingtoneManager;
            MobileSyncMethods syncMethod = destRingtoneManager.SupportSyncMethods;
            var tx = this.BeginTransaction(destRingtoneManager);

            try
            {
                Dictionary<string, IRingtone> dictionary = new Dictionary<string, IRingtone>();
                if (SkipDuplicate)
                {
                    foreach (IRingtone ringtone in destDevice.RingtoneManager.Ringtones)
                    {
                        if (ringtone.ItemExists())
                            dictionary[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoPath(ringtone)] = ringtone;
                    }
                }

                foreach (RingtoneItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled) return false;
                    result &= task.Transfer(inTransaction, dictionary, ref duplicatedCount);
                }

                if (IsCancelled) return false;
                if (!IsCancelled && !inTransaction && (syncMethod & (MobileSyncMethods.Flush | MobileSyncMethods.Push)) == MobileSyncMethods.Flush)
                {
                    this.curTask = destRingtoneManager.Save();
                    if (curTask != null)
                    {
                        result &= ExecuteTask((IAsyncTask)curTask, 0);
                        this.curTask = null;
                        //设置铃声的回写.
                        if (OSUtils.IsAndroid)
                        {
                            if (result)
                            {
                                result &= SettingRingtone();
                            }
                        }                
                    }
                    FireChildTasksCompleted(result);
                }

            }
            finally
            {
                result &= this.Commit(tx, 0);
                if (!result)
                {
                    destRingtoneManager.Ringtones.RejectChanges();
                }
            }

            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.RingtoneManager;
            }
        }
        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.RingtoneManager;
            }
        }
    }

    public class RingtoneItemTransferTask : PlayableMediaItemTransferTask
    {
        public RingtoneItemTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, IRingtone sourceItem, TransferOptions options)
            : base(sourceDevice, destDevice, sourceItem, TransferContentType.Ringtones, options)
        {
            
        }

        private string CheckDestMusicExistModifyFilename(IRingtoneList destlist, string fileName)
        {
            string attemptFileName = fileName;
            if (destlist != null)
            {
                bool changed = true;
                while (changed)
                {
                    changed = false;
                    foreach (IRingtone ringtone in destlist)
                    {
                        if (string.Compare(ringtone.FileName, attemptFileName, true) == 0)
                        {
                            attemptFileName = TransferUtils.AutoIncreaceFileName(attemptFileName);
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return attemptFileName;
        }

        public bool Transfer(bool inTransaction, Dictionary<string, IRingtone> skipDuplicateDict, ref int duplicatedCount)
        {
            StartWorking();

            bool result = false;

            IRingtoneManager sourceRingtoneManager = this.sourceDevice.RingtoneManager;
            IRingtoneManager destRingtoneManager = this.destDevice.RingtoneManager;
            
            IPlayableMedia srcRingtone = this.SourceMedia;
            string path = srcRingtone.FileName; //ANDROID上文件名，特别是2.2，有扩展名，IOS上扩展名包含在Title里面

            string destFileName = path;
            string destExtension = srcRingtone.Extension;
            if (String.IsNullOrEmpty(destExtension))
            {
                destExtension = System.IO.UnixPath.GetExtensionWithoutDot(srcRingtone.Path);
            }

            var src_Path = sourceRingtoneManager.Capacitabilities & MediaCapacitability.Path;
            var dest_Path = destRingtoneManager.Capacitabilities & MediaCapacitability.Path;
            if (!((src_Path & dest_Path) == MediaCapacitability.Path))
            {
                destFileName = srcRingtone.Title + "." + destExtension;
            }
            destFileName = System.IO.PathUtils.ReplaceFileNameInvalidChars(destFileName, '_');

            if (srcRingtone != null && (srcRingtone.Size == 0))
            {
                this.ErrorText = WUL.Localization.ML.GetText("INF_Transfer_Error_File", "Ringtone.Size == 0 Error file!");
                this.Step = ContentItemTransferStep.Failure;
                FireCompleted(false);
                return false;
            }

            bool needConvert = !destRingtoneManager.IsSupportFileExtension(destExtension);
            if (needConvert)
            {
                if (this.ConvertOnDemand)
                {
                    destFileName = System.IO.UnixPath.ChangeExtension(destFileName, destRingtoneManager.EncodeParams.FormatExt);
                }
                else if (!OSUtils.IsAndroid)
                {
                    this.ErrorText = WUL.Localization.ML.GetText("INF_PhoneTransferMain_NotSupportCopy", "data not Support");
                    this.Step = ContentItemTransferStep.Failure;
                    FireCompleted(false);
                    return false;
                }
            }

            IRingtone existItem;
            if (skipDuplicateDict != null &&
                skipDuplicateDict.TryGetValue(FileMediaItemTransferTask.MakeSkipDuplicateKey(destDevice, String.Empty, destFileName, srcRingtone.Size, needConvert), out existItem))
            {
                existItem.Type = ((IRingtone)srcRingtone).Type;//有些设备的原铃声不能根据名字判断
                this.DestMedia = existItem;
                duplicatedCount++;
                Loger.Warn(String.Format("Transfer skip duplicate Ringtone Title:{0}", destFileName));
                FireCompleted(true);
                return true;
            }

            destFileName = CheckDestMusicExistModifyFilename(destRingtoneManager.Ringtones, destFileName);    
        
            IPlayableMedia newRingtone = this.DestMedia = destRingtoneManager.Ringtones.Add(destFileName);

            if (newRingtone != null)
            {
                result = this.TransferMedia(srcRingtone, newRingtone, path, destFileName,
                    destRingtoneManager.EncodeParams,
                    needConvert,inTransaction);
            }
            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get
            {
                return this.sourceDevice.RingtoneManager;
            }
        }
        public override IMobileResManager DestContentManager
        {
            get
            {
                return this.destDevice.RingtoneManager;
            }
        }

    }

}
