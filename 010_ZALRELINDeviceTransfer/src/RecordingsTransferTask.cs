using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the voice recordings, one RecordingItemTransferTask each. The destination's recordings
    /// are saved at the end when it keeps its changes until flushed.
    /// </summary>
    public class RecordingsTransferTask : FileMediaContentTransferTask
    {
        public RecordingsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Recordings, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_RECORDINGS", "Recordings");
        }

        public RecordingsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            long size = 0;
            foreach (IRecordingMedia recording in sourceDevice.RecordingManager.Recordings)
            {
                if (OnItemFilter(recording, ContentFilterKind.Count))
                {
                    count++;
                    size += recording.Size;
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.RecordingManager.Recordings.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                ArrayList items = new ArrayList();
                foreach (IRecordingMedia recording in sourceDevice.RecordingManager.Recordings)
                {
                    if (OnItemFilter(recording, ContentFilterKind.InitTask))
                    {
                        items.Add(recording);
                    }
                }
                transferItems = items;
            }
            this.Tasks.Clear();
            long size = 0;
            foreach (IRecordingMedia recording in transferItems)
            {
                this.Tasks.Add(new RecordingItemTransferTask(sourceDevice, destDevice, recording, this.options));
                size += recording.Size;
            }
            this.transferCount = this.Tasks.Count;
            this.transferSize = size;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            IRecordingManager destManager = destDevice.RecordingManager;
            Transaction tx = BeginTransaction(destManager);
            try
            {
                Dictionary<string, IPlayableMedia> skipDuplicateDict = new Dictionary<string, IPlayableMedia>();
                if (SkipDuplicate)
                {
                    foreach (IRecordingMedia recording in destManager.Recordings)
                    {
                        if (recording.ItemExists())
                            skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoPath(recording)] = recording;
                    }
                }
                foreach (RecordingItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled)
                        return false;
                    result &= task.Transfer(inTransaction, skipDuplicateDict, ref duplicatedCount);
                }
                if (!IsCancelled && !inTransaction && (destManager.SupportSyncMethods & (MobileSyncMethods.Flush | MobileSyncMethods.Push)) == MobileSyncMethods.Flush)
                {
                    curTask = IMobileSyncHelper.Save(destManager);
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
                    destManager.Recordings.RejectChanges();
                }
            }
            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.RecordingManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.RecordingManager; }
        }
    }
}
