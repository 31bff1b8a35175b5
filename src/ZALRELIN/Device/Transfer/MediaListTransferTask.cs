using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves playable media kept in one list on each device (songs, recordings, voicemail), one
    /// MediaListItemTransferTask each. The destination's list is saved at the end when it keeps
    /// its changes until flushed.
    /// </summary>
    public abstract class MediaListTransferTask : FileMediaContentTransferTask
    {
        protected MediaListTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, ICollection transferItems,
            TransferContentType contentType, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, contentType, options, completed, userState)
        {
        }

        /// <summary>
        /// The device's list of the kind.
        /// </summary>
        protected abstract ICollection ListOf(IMobileDevice device);

        /// <summary>
        /// The media added to the destination's list for a file of that name, taken from source.
        /// </summary>
        protected internal abstract IPlayableMedia Add(IPlayableMedia source, string destFileName);

        /// <summary>
        /// What is saved at the end: the destination's manager.
        /// </summary>
        protected virtual IMobileSync DestFlush
        {
            get { return (IMobileSync)DestContentManager; }
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            long size = 0;
            foreach (IPlayableMedia media in ListOf(sourceDevice))
            {
                if (OnItemFilter(media, ContentFilterKind.Count))
                {
                    count++;
                    size += media.Size;
                }
            }
            this.contentCount = count;
            this.contentSize = size;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = ListOf(destDevice).Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            if (transferItems == null)
            {
                ArrayList items = new ArrayList();
                foreach (IPlayableMedia media in ListOf(sourceDevice))
                {
                    if (OnItemFilter(media, ContentFilterKind.InitTask))
                    {
                        items.Add(media);
                    }
                }
                transferItems = items;
            }
            this.Tasks.Clear();
            long size = 0;
            foreach (IPlayableMedia media in transferItems)
            {
                this.Tasks.Add(new MediaListItemTransferTask(this, media));
                size += media.Size;
            }
            this.transferCount = this.Tasks.Count;
            this.transferSize = size;
        }

        protected override bool Transfer()
        {
            bool result = true;
            this.Step = ContentTransferStep.Start;
            ICollection destList = ListOf(destDevice);
            Transaction tx = BeginTransaction(DestContentManager);
            try
            {
                Dictionary<string, IPlayableMedia> skipDuplicateDict = new Dictionary<string, IPlayableMedia>();
                if (SkipDuplicate)
                {
                    foreach (IPlayableMedia media in destList)
                    {
                        if (media.ItemExists())
                            skipDuplicateDict[FileMediaItemTransferTask.MakeSkipDuplicateKeyNoPath(media)] = media;
                    }
                }
                foreach (MediaListItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled)
                        return false;
                    result &= task.Transfer(inTransaction, skipDuplicateDict, ref duplicatedCount);
                }
                if (!IsCancelled && !inTransaction && (DestFlush.SupportSyncMethods & (MobileSyncMethods.Flush | MobileSyncMethods.Push)) == MobileSyncMethods.Flush)
                {
                    curTask = IMobileSyncHelper.Save((IMobileWriteSync)DestFlush);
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
                    ((IDataItemList)destList).RejectChanges();
                }
            }
            return result;
        }
    }
}
