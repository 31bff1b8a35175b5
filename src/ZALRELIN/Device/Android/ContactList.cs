/*
 * Keeps the phone's contacts in memory and loads or saves them by one of two routes. When the
 * connection is local and a LocalContactManager instance exists, contacts are read and saved
 * through that manager. Otherwise contacts come from a paged IQ query answered in OnLoadContacts,
 * and saves go out as one MultiIQQueryTask. Both load paths rebuild the list under SyncRoot and
 * call owner.Groups.InitDict first. They then add one to each known group's MemberCount for every
 * contact that lists that group, so group counts always follow the latest contact load. Lookups
 * scan the list by id or by phone number.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Common;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class ContactList : DataItemList<Contact, IContact>, IContactList, ICollection<IContact>,
        IEnumerable<IContact>, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync,
        IMobileWriteSync, IDataItemList
    {
        private ContactManager owner;
        private AndroidDevice device;
        private SyncState syncState;

        internal ContactList(ContactManager owner, AndroidDevice device)
        {
            this.owner = owner;
            this.device = device;
        }

        /// <summary>
        /// Any state other than SyncOK, including Syncing or Saving, starts a new load with no
        /// handlers. The call then blocks on WaitDone(-1) and returns its result.
        /// </summary>
        public bool EnsureLoad()
        {
            if (syncState != SyncState.SyncOK)
            {
                IAsyncTask task = Load(null, null);
                return task.WaitDone(-1);
            }
            return true;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The local route needs both a local connection and a live LocalContactManager
            // instance. In every other case the IQ query runs with a page size of 100.
            if (device.Connection.IsLocalConnection &&
                (DeviceHelper.AndroidHelper.LocalContactManager.Instance != null) )
            {
                return LocalLoadTask(completed, userState);
            }
            return Load(100, null, completed, userState);
        }

        public AsyncTask LocalLoadTask(SyncCompletedHandler completed, object userState)
        {
            // Wraps LocalLoadWorker in a named task, passes the completion handler and userState
            // through, and starts it before returning it.
            return AsyncTask.NewTask("load local contact", LocalLoadWorker,
                completed, userState).Start(ExpectTaskState.Running);
        }

        private bool LocalLoadWorker(AsyncTask task)
        {
            // The instance is checked again inside the worker. If it is null, the list is left
            // untouched and the state becomes SyncError.
            if (DeviceHelper.AndroidHelper.LocalContactManager.Instance != null)
            {
                List<DeviceHelper.AndroidHelper.TRawContact> tContacts = 
                    DeviceHelper.AndroidHelper.LocalContactManager.Instance.query(false);

                ZALRELIN.Common.Loger.Info("loadDevice Contact OK :"+ tContacts.Count.ToString());
                // Clearing, counting and adding all happen under SyncRoot, so code that holds the
                // same lock never sees a half-rebuilt list. The state and version are updated
                // after the lock is released.
                lock (SyncRoot)
                {
                    this.ListClear();
                    // InitDict must come before the counting loop because it resets every group's
                    // MemberCount to 0. For example, a contact in groups 3 and 7 adds one to each,
                    // and a group id that is not in the dictionary is ignored.
                    owner.Groups.InitDict();
                    foreach (DeviceHelper.AndroidHelper.TRawContact tContact in tContacts)
                    {
                        Contact ct = new Contact(owner, tContact);
                        this.ListAdd(ct);
                        foreach (IContactGroupProperty item in ct.Groups)
                        {
                            ContactGroup cg = owner.Groups.FindByDict(item.GroupId);
                            if (cg != null)
                            {
                                cg.MemberCount = cg.MemberCount + 1;
                            }
                        }
                        // Each contact is accepted after it is added, so a loaded contact is not
                        // returned by GetChanges on the next Save.
                        ct.AcceptChanges();
                    }
                }

                syncState = SyncState.SyncOK;
                base.IncVersion();
            }
            else
            {
                syncState = SyncState.SyncError;
            }
            // The return value is the worker's success flag: true only when the load reached
            // SyncOK.
            return syncState == SyncState.SyncOK;

        }

        /// <summary>
        /// Sends a get packet carrying a sync ContactQuery with the requested page size.
        /// OnLoadContacts handles each reply, and pageCompleted and completed are passed to the
        /// session along with userState.
        /// </summary>
        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, 
            SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Syncing;

            IQPacket iq = new IQPacket(
                IQPacketType.get,
                new ContactQuery(MediaAction.sync, pageSize));
            return device.Session.SendIQPacket(iq, 
                OnLoadContacts, pageCompleted, completed, userState);
        }

        internal void OnLoadContacts(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                lock (SyncRoot)
                {
                    ContactResponse resp = args.GetResponse<ContactResponse>();
                    bool isPaging = resp.IsPaging;
                    // Only the first page clears the list and rebuilds the group dictionary. Later
                    // pages append and keep counting in the same dictionary, so pages of 100, 100
                    // and 40 give 240 contacts with totals counted over all of them.
                    if (resp.IsFirstPage)
                    {
                        this.ListClear();
                        owner.Groups.InitDict();
                    }

                    // Stays null when the response is not paged or has no items, and then
                    // args.PageItems is null as well.
                    ArrayList pageItems = null;
                    if (resp.items != null)
                    {
                        if (resp.IsPaging)
                        {
                            pageItems = new ArrayList(resp.items.Length);
                        }
                        foreach (var item in resp.items)
                        {
                            Contact ct = new Contact(owner, item);
                            this.ListAdd(ct);
                            if (isPaging)
                            {
                                pageItems.Add(ct);
                            }
                            foreach (IContactGroupProperty cgItem in ct.Groups)
                            {
                                ContactGroup cg = owner.Groups.FindByDict(cgItem.GroupId);
                                if (cg != null)
                                {
                                    cg.MemberCount++;
                                }
                            }
                            ct.AcceptChanges();
                        }
                    }

                    // Only the contacts from this page are handed on, not the whole list.
                    args.PageItems = pageItems;
                    syncState = SyncState.SyncOK;
                    // Every page handled sets SyncOK and raises the version, so a paged load
                    // raises it once per page.
                    base.IncVersion();

                }
            }
            else
            {
                // A failed response keeps the contacts that were already loaded.
                syncState = SyncState.SyncError;
            }
        }



        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler callback, object userState)
        {
            syncState = SyncState.Saving;

            // The same two conditions as in Load decide between local and remote saving.
            if (device.Connection.IsLocalConnection &&
                DeviceHelper.AndroidHelper.LocalContactManager.Instance != null)
            {
                // This route uses a MultiAsyncTask of local save tasks. allCompleted is attached
                // through the Completed event before Start, so it cannot miss completion.
                MultiAsyncTask task = new MultiAsyncTask(
                OnSaveContacts, userState);

                foreach (Contact item in base.GetChanges())
                {
                    task.Add(item.GetLocalSaveTask(callback, userState));
                }
                task.Completed += allCompleted;
                task.Start();
                return task;
            }
            else
            {
                // This route sends one save task per changed contact over the session and passes
                // allCompleted to the task's constructor.
                MultiIQQueryTask task = new MultiIQQueryTask(device.Session,
                OnSaveContacts, allCompleted, userState);
                foreach (Contact item in base.GetChanges())
                {
                    task.Add(item.GetSaveTask(callback, userState));
                }
                task.Start();
                return task;
            }
        }

        /// <summary>
        /// Only a SyncOK result changes the state. Any other result leaves it as Save set it.
        /// </summary>
        private void OnSaveContacts(object sender, SyncCompletedEventArgs args)
        {
            if (args.Result == SyncResult.SyncOK)
            {
                syncState = SyncState.SyncOK;
            }
        }

        /// <summary>
        /// Returns the first contact in list order that has any phone number matching according to
        /// PhoneNumberUtils.compare, or null if none matches.
        /// </summary>
        public IContact FindByNumber(string number)
        {
            foreach (Contact ct in this)
            {
                foreach (IContactNormalProperty item in ct.PhoneNumbers)
                {
                    if (PhoneNumberUtils.compare(item.Value, number, false))
                    {
                        return ct;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same matching as FindByNumber but returns FullName, or null if no contact
        /// matches.
        /// </summary>
        public string GetContactNameByNumber(string number)
        {
            foreach (Contact ct in this)
            {
                foreach (IContactNormalProperty item in ct.PhoneNumbers)
                {
                    if (PhoneNumberUtils.compare(item.Value, number, false))
                    {
                        return ct.FullName;
                    }
                }
            }
            return null;
        }

        IContact IContactList.Find(int id)
        {
            return (IContact)Find(id);
        }

        public Contact Find(int id)
        {
            // An id of 0 returns null without scanning, so a contact whose Id is 0 is never found
            // here.
            if (id != 0)
            {
                foreach (Contact ct in this)
                {
                    if (ct.Id == id)
                    {
                        return ct;
                    }
                }
            }
            return null;
        }

        public IContact Add()
        {
            Contact ct = new Contact(owner);
            // The Id is the hash code of a new Guid, which gives an arbitrary int that can be
            // negative.
            ct.Id = Guid.NewGuid().GetHashCode();
            this.Add(ct);
            return ct;
        }

        public IContact Add(string givenName, string middleName, string familyName)
        {
            // The new contact is already in the list before its name parts are set.
            IContact ct = this.Add();
            ct.GivenName = givenName;
            ct.MiddleName = middleName;
            ct.FamilyName = familyName;
            return ct;
        }

        #region IMobileReadSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // SyncPaging is offered only on a local connection, and the other two methods are
                // offered on every connection.
                if (device.Connection.IsLocalConnection)
                {
                    return MobileSyncMethods.SyncWithTask | MobileSyncMethods.SyncWithCompletedHandler
                        | MobileSyncMethods.SyncPaging;
                }
                return MobileSyncMethods.SyncWithTask | MobileSyncMethods.SyncWithCompletedHandler;
            }
        }





        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        #endregion

        public MobileSyncSupports SyncSupports
        {
            get 
            {
                return MobileSyncSupports.ThreadSafe | MobileSyncSupports.SyncVersion; 
            }
        }
    }
}
