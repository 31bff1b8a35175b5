/*
 * Keeps the phone's contact groups as a change-tracked list that is loaded from and saved back to
 * the device. Load sends a group query with OnLoadGroups as the response handler, and that handler
 * rebuilds the list on success. Save collects one save task per changed group into a
 * MultiIQQueryTask, and OnSaveGroups turns the combined result into the list's sync state.
 * InitDict and FindByDict give contact loading a quick id lookup: InitDict builds the dictionary
 * and zeroes each group's member count before contacts are counted. InitDict must run before
 * FindByDict.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    internal class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList,
        ICollection<IContactGroup>, IEnumerable<IContactGroup>, IEnumerable, IMobileListSync,
        IMobileSync, IMobileReadSync, IMobileWriteSync, IDataItemList
    {
        private ContactManager owner;
        private AndroidDevice device;
        private SyncState syncState;
        /// <summary>
        /// Null until InitDict runs. It is rebuilt on each InitDict call and is not updated when
        /// groups are added later.
        /// </summary>
        private Dictionary<int, ContactGroup> groupsDict;

        internal ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
            device = owner.Device;
        }

        public IAsyncTask Load(SyncCompletedHandler
            callback, object userState)
        {
            syncState = SyncState.Syncing;

            return ContactOperator.LoadGroups(device.Session,
               OnLoadGroups, callback, userState);
        }

        internal void OnLoadGroups(object sender, IQResponseEventArgs args)
        {
            if (args.State == IQResponseType.response)
            {
                // Only a successful response clears the list. A null items array leaves it empty.
                this.ListClear();
                ContactGroupResponse resp = args.GetResponse<ContactGroupResponse>();
                if (resp.items != null)
                {
                    foreach (var item in resp.items)
                    {
                        ContactGroup cg = new ContactGroup(owner, item);
                        this.ListAdd(cg);
                        // Each group is accepted right after it is added, so the load itself does
                        // not count as an edit that the next Save would pick up through
                        // GetChanges.
                        cg.AcceptChanges();
                    }
                }
                syncState = SyncState.SyncOK;
            }
            else
            {
                // On failure the existing groups are kept.
                syncState = SyncState.SyncError;
            }
        }

        public void InitDict()
        {
            // The capacity comes from this list's Count, but the entries come from owner.Groups.
            groupsDict = new Dictionary<int, ContactGroup>(this.Count);
            foreach (ContactGroup item in owner.Groups)
            {
                // If an id appears more than once, the first group wins. Only that group has its
                // MemberCount reset, because later duplicates are skipped entirely.
                if (!groupsDict.ContainsKey(item.Id))
                {
                    groupsDict.Add(item.Id, item);
                    item.MemberCount = 0;
                }				 
            }
        }

        /// <summary>
        /// Returns null for an unknown id. groupsDict must already have been built by InitDict.
        /// </summary>
        public ContactGroup FindByDict(int groupId)
        {
            ContactGroup group = null;
            groupsDict.TryGetValue(groupId,out group);
            return group;
        }

        #region  IContactGroupList 成员

        /// <summary>
        /// Goes through this.Add instead of ListAdd, unlike loading.
        /// </summary>
        public IContactGroup Add()
        {
            ContactGroup group = new ContactGroup(owner);
            this.Add(group);
            return group;
        }

        public IContactGroup Add(string name)
        {
            ContactGroup group = new ContactGroup(owner, name);
            this.Add(group);
            return group;
        }

        IContactGroup IContactGroupList.Find(string name)
        {
            return this.Find(name);
        }

        /// <summary>
        /// The comparison ignores case. The first match in list order is returned, or null if none
        /// matches.
        /// </summary>
        public ContactGroup Find(string name)
        {
            foreach (ContactGroup group in this)
            {
                if (String.Compare(group.Name, name, true) == 0)
                {
                    return group;
                }
            }
            return null;
        }

        IContactGroup IContactGroupList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// A linear scan by Id that returns the first match or null. It does not use groupsDict, so
        /// it works before InitDict runs.
        /// </summary>
        public ContactGroup Find(int id)
        {
            foreach (ContactGroup group in this)
            {
                if (group.Id == id)
                {
                    return group;
                }
            }
            return null;
        }

        #endregion

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            // No per-item handler is passed, so only the overall completion is reported.
            return Save(allCompleted, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            // Saving stays the state until OnSaveGroups reports the combined result.
            syncState = SyncState.Saving;

            MultiIQQueryTask task = new MultiIQQueryTask(device.Session,
                OnSaveGroups, allCompleted, userState);
            // Only groups returned by GetChanges get a save task. Each task reports to
            // itemCompleted with the same userState.
            foreach (ContactGroup item in base.GetChanges())
            {
                task.Add(item.GetSaveTask(itemCompleted, userState));
            }

            // The task is started before it is returned, so the caller receives a task that is
            // already running.
            task.Start();
            return task;
        }

        /// <summary>
        /// Any result other than SyncOK marks the list as SyncError.
        /// </summary>
        private void OnSaveGroups(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.SyncOK)
            {
                syncState = SyncState.SyncOK;
            }
            else
            {
                syncState = SyncState.SyncError;
            }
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

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.ThreadSafe | MobileSyncSupports.SyncVersion;
            }
        }
    }
}
