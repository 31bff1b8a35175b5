/*
 * Keeps the device's contact accounts in memory as a list that is filled from a device query. Load
 * marks the list as syncing and passes OnLoadAccounts to ContactOperator.LoadAccounts as the
 * response handler. On a successful response that handler replaces the whole contents and raises
 * the version counter; any other response marks the list as failed. The parameterless and
 * name-taking Add overloads throw, so callers cannot create accounts through them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;


namespace ZALRELIN.Device.Android
{
    internal class ContactAccountList : List<IContactAccount>, IContactAccountList,
        ICollection<IContactAccount>, IEnumerable<IContactAccount>, IEnumerable, IMobileReadSync
    {
        private AndroidDevice device;
        private SyncState syncState;
        /// <summary>
        /// Incremented once per successful load and starting at 0, so a caller can compare
        /// SyncVersion readings to tell whether a newer load has replaced the contents.
        /// </summary>
        private int syncVersion;

        internal ContactAccountList(AndroidDevice device)
        {
            this.device = device;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Syncing;

            return ContactOperator.LoadAccounts(device.Session,
                OnLoadAccounts, callback, userState);
        }

        internal void OnLoadAccounts(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                // The list is cleared before parsing, so a successful response replaces the old
                // accounts rather than appending to them. A null items array leaves the list
                // empty.
                this.Clear();
                ContactAccountResponse resp = args.GetResponse<ContactAccountResponse>();
                if (resp.items != null)
                {
                    foreach (var item in resp.items)
                    {
                        ContactAccount account = new ContactAccount(item);
                        this.Add(account);
                    }
                }
                syncVersion++;
                syncState = SyncState.SyncOK;
            }
            else
            {
                // A failed response leaves the previous accounts and the version unchanged.
                syncState = SyncState.SyncError;
            }
        }

        public IContactAccount Add()
        {
            throw new NotSupportedException();
        }

        public IContactAccount Add(string name)
        {
            throw new NotSupportedException();
        }

        public IContactAccount Find(string accountName)
        {
            foreach (IContactAccount account in this)
            {
                // The comparison ignores case, so "Work" matches "work". The first match in list
                // order is returned.
                if (String.Compare(account.Name, accountName, true) == 0)
                {
                    return account;
                }
            }
            return null;
        }

        #region  IMobileReadSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SyncWithTask | MobileSyncMethods.SyncWithCompletedHandler; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        #endregion

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.SyncVersion; }
        }
    }
}
