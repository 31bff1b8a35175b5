using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the chat app's data: its contacts, then its chats with their messages. A contact or
    /// chat the destination has already is kept and only the messages it lacks are added. The
    /// lists are saved at the end.
    /// </summary>
    public class WeChatTransferTask : ContentTransferTask
    {
        public WeChatTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.WeChat, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_WECHAT", "WeChat");
            this.sourceReadSync = sourceDevice.WeChatManager.Threads;
        }

        public WeChatTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.WeChatManager.Threads.Count;
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.WeChatManager.Threads.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = sourceDevice.WeChatManager.Threads;
            }
            this.transferCount = transferItems.Count;
        }

        private bool TransferContacts()
        {
            IWeChatContactItemList source = sourceDevice.WeChatManager.Contacts;
            IWeChatContactItemList dest = destDevice.WeChatManager.Contacts;
            bool res = ExecuteTask(IMobileReadSyncHelper.Load(source, SyncLoadKind.Normal), 0);
            foreach (IWeChatContactItem item in source)
            {
                if (IsCancelled)
                {
                    return false;
                }
                if (dest.Find(item.UserName) == null)
                {
                    dest.Add(item.WeChatId, item.UserName, item.Type, item.CertificationFlag, item.EncodeUserName,
                        item.DBContactLocal, item.DBContactOther, item.DBContactRemark, item.DBContactHeadImage,
                        item.DBContactProfile, item.DBContactSocial, item.DBContactChatRoom, item.DBContactBrand);
                }
            }
            if (!IsCancelled && !inTransaction && CanBatchSave(dest))
            {
                curTask = IMobileSyncHelper.Save(dest);
                if (curTask != null)
                {
                    res &= ExecuteTask(curTask, 0);
                    curTask = null;
                }
            }
            return res;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            IWeChatThreadList destList = destDevice.WeChatManager.Threads;
            Transaction trans = BeginTransaction(destDevice.WeChatManager);
            try
            {
                res &= TransferContacts();
                foreach (IWeChatThread item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    IWeChatThread thread = destList.Find(item.ChatId);
                    if (thread == null)
                    {
                        thread = destList.Add(item.ChatId, item.ChatTime, item.StrRes, item.ByteRes);
                    }
                    else
                    {
                        this.duplicatedCount++;
                    }
                    foreach (IWeChatMsgItem msg in item.WeChatMsgItems)
                    {
                        if (thread.WeChatMsgItems.Find(msg.ServerId) == null)
                        {
                            thread.WeChatMsgItems.Add(msg.ChatId, msg.TableId, msg.LocalId, msg.ServerId, msg.MsgTime,
                                msg.Msg, msg.Status, msg.Type, msg.Des, msg.Sender);
                        }
                    }
                    // Saved with the chats below: the chat counts as done now.
                    OnSaveItemCompleted(thread, new SyncItemCompletedEventArgs(null, thread, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
                }

                if (!IsCancelled && !inTransaction && CanBatchSave(destList))
                {
                    curTask = IMobileSyncHelper.Save(destList);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                }
            }
            finally
            {
                res &= Commit(trans, 0);
                if (!res)
                {
                    destList.RejectChanges();
                    destDevice.WeChatManager.Contacts.RejectChanges();
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.WeChatManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.WeChatManager; }
        }
    }
}
