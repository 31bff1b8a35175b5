using System.Collections;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves contacts, one ContactItemTransferTask each, after making on the destination the
    /// groups they belong to. Each contact saves itself; within a transaction the commit saves
    /// them.
    /// </summary>
    public class ContactsTransferTask : ContentTransferTask
    {
        public ContactsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Contacts, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_CONTACTS", "Contacts");
        }

        public ContactsTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = sourceDevice.ContactManager.Contacts.Count;
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.ContactManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            this.destExitCount = destDevice.ContactManager.Contacts.Count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = (ICollection)sourceDevice.ContactManager.Contacts;
            }
            this.Tasks.Clear();
            foreach (IContact contact in transferItems)
            {
                this.Tasks.Add(new ContactItemTransferTask(sourceDevice, destDevice, contact, this.options));
            }
            this.transferCount = this.Tasks.Count;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            ContactsTransferArgs args = new ContactsTransferArgs(sourceDevice, destDevice, SkipDuplicate);
            res &= TransferGroups(args);

            IContactManager destManager = destDevice.ContactManager;
            Transaction trans = BeginTransaction(destManager);
            try
            {
                foreach (ContactItemTransferTask task in this.Tasks)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    res &= task.Transfer(inTransaction, args);
                }
            }
            finally
            {
                this.duplicatedCount = args.DuplicatedCount;
                res &= Commit(trans, 0);
                if (!res)
                {
                    destManager.Contacts.RejectChanges();
                }
            }
            return res;
        }

        /// <summary>
        /// Makes in the destination's default account a group for each source group the
        /// destination lacks, named as ContactItemTransferTask looks it up: by its name for a
        /// local account's group, else by its name and the account type ("Family_com.google").
        /// </summary>
        private bool TransferGroups(ContactsTransferArgs args)
        {
            bool res = true;
            if ((destDevice.ContactManager.Capacitabibities & ContactCapacitabilities.Groups) != ContactCapacitabilities.Groups)
            {
                return res;
            }
            IContactGroupList destGroups = destDevice.ContactManager.Groups;
            foreach (IContactGroup group in sourceDevice.ContactManager.Groups)
            {
                if (IsCancelled)
                {
                    return false;
                }
                string name = group.Name ?? string.Empty;
                if (args.GetSourceAccountType(group.AccountName) != AccountKind.Local && !string.IsNullOrEmpty(group.AccountType)
                    && !name.EndsWith("_" + group.AccountType))
                {
                    name += "_" + group.AccountType;
                }
                if (FindGroup(destGroups, name, args.defaultAccountName))
                {
                    continue;
                }
                IContactGroup destGroup = destGroups.Add(name);
                destGroup.AccountName = args.defaultAccountName;
                destGroup.Note = group.Note;
                curTask = IMobleItemSyncHelper.Save(destGroup);
                if (curTask != null)
                {
                    res &= ExecuteTask(curTask, 0);
                    curTask = null;
                }
            }
            return res;
        }

        private static bool FindGroup(IContactGroupList groups, string name, string accountName)
        {
            lock (groups.SyncRoot)
            {
                foreach (IContactGroup group in groups)
                {
                    if (TransferUtils.SameText(group.Name, name) && TransferUtils.SameText(group.AccountName, accountName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.ContactManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.ContactManager; }
        }
    }
}
