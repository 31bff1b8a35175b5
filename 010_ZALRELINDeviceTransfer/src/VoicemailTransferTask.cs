using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the voicemails, one VoicemailItemTransferTask each. The destination's voicemails are
    /// saved at the end when they keep their changes until flushed.
    /// </summary>
    public class VoicemailTransferTask : FileMediaContentTransferTask
    {
        public VoicemailTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Voicemail, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_VOICEMAIL", "Voicemail");
            this.sourceReadSync = sourceDevice.VoicemailManager.Voicemails;
        }

        public VoicemailTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            long size = 0;
            foreach (IVoicemail voicemail in sourceDevice.VoicemailManager.Voicemails)
            {
                if (OnItemFilter(voicemail, ContentFilterKind.Count))
                {
                    count++;
                    size += voicemail.Size;
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.VoicemailManager.Voicemails.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                ArrayList items = new ArrayList();
                foreach (IVoicemail voicemail in sourceDevice.VoicemailManager.Voicemails)
                {
                    if (OnItemFilter(voicemail, ContentFilterKind.InitTask))
                    {
                        items.Add(voicemail);
                    }
                }
                transferItems = items;
            }
            this.Tasks.Clear();
            long size = 0;
            foreach (IVoicemail voicemail in transferItems)
            {
                this.Tasks.Add(new VoicemailItemTransferTask(sourceDevice, destDevice, voicemail, this.options));
                size += voicemail.Size;
            }
            this.transferCount = this.Tasks.Count;
            this.transferSize = size;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            IVoicemailList destList = destDevice.VoicemailManager.Voicemails;
            Transaction tx = BeginTransaction(destDevice.VoicemailManager);
            try
            {
                Dictionary<string, IPlayableMedia> skipDuplicateDict = new Dictionary<string, IPlayableMedia>();
                if (SkipDuplicate)
                {
                    foreach (IVoicemail voicemail in destList)
                    {
                        if (voicemail.ItemExists())
                            skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoPath(voicemail)] = voicemail;
                    }
                }
                foreach (VoicemailItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled)
                        return false;
                    result &= task.Transfer(inTransaction, skipDuplicateDict, ref duplicatedCount);
                }
                if (!IsCancelled && !inTransaction && (destList.SupportSyncMethods & (MobileSyncMethods.Flush | MobileSyncMethods.Push)) == MobileSyncMethods.Flush)
                {
                    curTask = IMobileSyncHelper.Save(destList);
                    if (curTask != null)
                    {
                        result &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                    FireChildTasksCompleted(result);
                }
            }
            finally
            {
                result &= Commit(tx, 0);
                if (!result)
                {
                    destList.RejectChanges();
                }
            }
            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.VoicemailManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.VoicemailManager; }
        }
    }
}
