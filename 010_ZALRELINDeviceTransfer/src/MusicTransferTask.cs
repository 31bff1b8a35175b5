using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the songs, one MusicItemTransferTask each. The destination's music is saved at the
    /// end when it keeps its changes until flushed.
    /// </summary>
    public class MusicTransferTask : FileMediaContentTransferTask
    {
        public MusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Music, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_MUSIC", "Music");
        }

        public MusicTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            long size = 0;
            foreach (IAudio music in sourceDevice.MusicManager.Musics)
            {
                if (OnItemFilter(music, ContentFilterKind.Count))
                {
                    count++;
                    size += music.Size;
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.MusicManager.Musics.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                ArrayList items = new ArrayList();
                foreach (IAudio music in sourceDevice.MusicManager.Musics)
                {
                    if (OnItemFilter(music, ContentFilterKind.InitTask))
                    {
                        items.Add(music);
                    }
                }
                transferItems = items;
            }
            this.Tasks.Clear();
            long size = 0;
            foreach (IAudio music in transferItems)
            {
                this.Tasks.Add(new MusicItemTransferTask(sourceDevice, destDevice, music, this.options));
                size += music.Size;
            }
            this.transferCount = this.Tasks.Count;
            this.transferSize = size;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            IMusicManager destManager = destDevice.MusicManager;
            Transaction tx = BeginTransaction(destManager);
            try
            {
                Dictionary<string, IPlayableMedia> skipDuplicateDict = new Dictionary<string, IPlayableMedia>();
                if (SkipDuplicate)
                {
                    foreach (IAudio music in destManager.Musics)
                    {
                        if (music.ItemExists())
                            skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoPath(music)] = music;
                    }
                }
                foreach (MusicItemTransferTask task in this.Tasks)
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
                    destManager.Musics.RejectChanges();
                }
            }
            return result;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.MusicManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.MusicManager; }
        }
    }
}
