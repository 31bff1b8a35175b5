/*
 * Turns a Contact into the raw contact structure used by the local contact manager and writes it,
 * either one contact at a time or many together. ContactSaveTask maps the contact's item state to
 * an insert, delete or update call, made while holding a lock on the manager instance.
 * BatchContactSaveTask gathers the raw forms of several ContactSaveTask objects and runs them as
 * three batch calls on a shared single scheduler. It then fires each inner task's completion, so
 * the per-contact callbacks still run.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Saves one contact. The raw form comes from GetRawContactFromContact, which
    /// BatchContactSaveTask also calls, so both paths send the same data.
    /// </summary>
    internal class ContactSaveTask : AsyncTask, ITransactionAsyncTask
    {
        private IQResponseEventHandler callback;
        private SyncItemCompletedHandler completed;
        private Contact contact;

        /// <summary>
        /// Chosen once in the constructor and passed on in SyncItemCompletedEventArgs. It does not
        /// pick the manager call in OnWork, which switches on ItemState directly.
        /// </summary>
        private SyncItemAction action;

        public ContactSaveTask(Contact contact, IQResponseEventHandler callback, SyncItemCompletedHandler completed, object userState)
            : base(null, userState)
        {
            this.contact = contact;
            this.callback = callback;
            this.completed = completed;
            // Added maps to Add, Deleted maps to Remove, and every other state maps to Saving.
            this.action = contact.ItemState == DataItemState.Added ? SyncItemAction.Add
                : contact.ItemState == DataItemState.Deleted ? SyncItemAction.Remove : SyncItemAction.Saving;
        }

        protected override bool OnWork(object workUserState)
        {
            // Cancellation is checked before and after building the raw contact, so a cancelled
            // task returns false and makes no manager call.
            if (IsCancelled) return false;

            DeviceHelper.AndroidHelper.TRawContact raw = GetRawContactFromContact();
            if (IsCancelled) return false;

            int resultTime = 0;
            // Locking the shared manager instance keeps this write from overlapping another single
            // save or a batch save, since the batch locks the same object.
            lock (DeviceHelper.AndroidHelper.LocalContactManager.Instance)
            {
                // Only Inserted, Deleting and Updated lead to a manager call. For any other state
                // nothing is written and the task still returns true.
                switch (contact.ItemState)
                {
                    case DataItemState.Inserted:
                        raw.state = DeviceHelper.AndroidHelper.EIState.Inserted;
                        resultTime = DeviceHelper.AndroidHelper.LocalContactManager.Instance.insert(raw);
                        break;
                    case DataItemState.Deleting:
                        raw.state = DeviceHelper.AndroidHelper.EIState.Deleted;
                        resultTime = DeviceHelper.AndroidHelper.LocalContactManager.Instance.delete(raw);
                        break;
                    case DataItemState.Updated:
                        raw.state = DeviceHelper.AndroidHelper.EIState.Updated;
                        resultTime = DeviceHelper.AndroidHelper.LocalContactManager.Instance.update(raw);
                        break;
                }
            }

            return true;
        }

        public DeviceHelper.AndroidHelper.TRawContact GetRawContactFromContact()
        {
            DeviceHelper.AndroidHelper.TRawContact raw = new DeviceHelper.AndroidHelper.TRawContact();
            // With no contact, an empty raw contact is returned.
            if (this.contact is null) return raw;

            raw.setId(this.contact.Id);

            // Flags are written as the strings 1 and 0; dirty below follows the same form.
            if (this.contact.Favorited) raw.starred = "1";
            else raw.starred = "0";

            raw.custom_ringtone = this.contact.RingTone;

            // Account name and type are always cleared.
            raw.account_name = null;
            raw.account_type = null;

            raw.source_id = this.contact.Record.sourceid;
            raw.version = this.contact.Record.version.ToString();
            if (this.contact.Record.dirty) raw.dirty = "1";
            else raw.dirty = "0";

            raw.names = new DeviceHelper.AndroidHelper.TPersonName();
            raw.names.setId(this.contact.NameId);
            raw.names.familyName = this.contact.FamilyName;
            raw.names.middleName = this.contact.MiddleName;
            raw.names.givenName = this.contact.GivenName;
            raw.names.prefix = this.contact.Prefix;
            // The display name is taken from the record's internal full name, not assembled from
            // the name parts set above.
            raw.names.displayName = this.contact.Record.name.FullInternal;
            raw.names.suffix = this.contact.Suffix;
            raw.names.phoneticFamily = this.contact.Record.familyPronunciation;
            raw.names.phoneticMiddle = this.contact.Record.middlePronunciation;
            raw.names.phoneticGiven = this.contact.Record.givenPronunciation;

            raw.icon = new DeviceHelper.AndroidHelper.TPersonIcon();
            raw.icon.data = contact.PictureData;
            raw.icon.setId(contact.Picture);

            // Each collection is extended through addItem, whose return value must be stored back.
            // Phone numbers, emails and IM addresses all become TypeItem entries carrying the
            // type, the value and the primary flag as text.
            foreach (IContactNormalProperty p in this.contact.PhoneNumbers)
            {
                DeviceHelper.AndroidHelper.TypeItem item = new DeviceHelper.AndroidHelper.TypeItem();
                item.setId(p.Id);
                item.type = p.Name;
                item.value = p.Value;
                item.setPrimary(p.Primary.ToString());
                raw.numbers = raw.addItem<DeviceHelper.AndroidHelper.TypeItem>(raw.numbers, item);
            }
            foreach (IContactNormalProperty p in this.contact.Emails)
            {
                DeviceHelper.AndroidHelper.TypeItem item = new DeviceHelper.AndroidHelper.TypeItem();
                item.setId(p.Id);
                item.type = p.Name;
                item.value = p.Value;
                item.setPrimary(p.Primary.ToString());
                raw.emails = raw.addItem<DeviceHelper.AndroidHelper.TypeItem>(raw.emails, item);
            }
            foreach (IContactIMProperty p in this.contact.IMAddresses)
            {
                DeviceHelper.AndroidHelper.TypeItem item = new DeviceHelper.AndroidHelper.TypeItem();
                item.setId(p.Id);
                item.type = p.Name;
                item.value = p.Value;
                item.setPrimary(p.Primary.ToString());
                raw.ims = raw.addItem<DeviceHelper.AndroidHelper.TypeItem>(raw.ims, item);
            }

            foreach (Contact.DateProperty p in this.contact.Dates)
            {
                DeviceHelper.AndroidHelper.TypeItem item = new DeviceHelper.AndroidHelper.TypeItem();
                item.setId(p.Id);
                item.type = p.Name;
                // Dates are formatted as yyyy-MM-dd, and the year text 1604 is then swapped for
                // the current year, so 1604-05-09 becomes the current year followed by -05-09. Any
                // other year stays as formatted.
                item.value = p.Value.ToString("yyyy-MM-dd");
                item.value = item.value.Replace("1604", DateTime.Now.Year.ToString());
                // Unlike the lists above, the primary flag here is read from the record and stored
                // as 1 or 0.
                item.is_primary = p.Record.primary ? 1 : 0;
                raw.events = raw.addItem<DeviceHelper.AndroidHelper.TypeItem>(raw.events, item);
            }

            foreach (IAddressProperty p in this.contact.Addresses)
            {
                DeviceHelper.AndroidHelper.TAddress item = new DeviceHelper.AndroidHelper.TAddress();
                item.setId(p.Id);
                item.type = p.Name;
                item.street = p.Street;
                // A non-empty sub-locality is put in front of the street with no separator:
                // sub-locality A and street B give AB.
                if (!string.IsNullOrEmpty(p.SubLocality)) item.street = p.SubLocality + item.street;
                item.city = p.City;
                item.country = p.Country;
                item.formattedAddress = p.Address;
                item.postcode = p.PostalCode;
                item.pobox = p.POBox;
                // The province is stored in the neighborhood field.
                item.neighborhood = p.Province;
                raw.addresses = raw.addItem<DeviceHelper.AndroidHelper.TAddress>(raw.addresses, item);
            }

            foreach (IOrganizationProperty p in this.contact.Organizations)
            {
                DeviceHelper.AndroidHelper.TOrganization item = new DeviceHelper.AndroidHelper.TOrganization();
                item.setId(p.Id);
                item.type = p.Name;
                item.company = p.Company;
                item.title = p.Title;
                item.department = p.Department;
                item.jobDescription = p.Job;
                item.symbol = p.Symbol;
                item.officeLocation = p.OfficeLocation;
                raw.organizations = raw.addItem<DeviceHelper.AndroidHelper.TOrganization>(raw.organizations, item);
            }

            foreach (IContactNormalProperty p in this.contact.Sips)
            {
                // SIP addresses and websites become SingleItem entries with a value and a primary
                // flag. Groups store the group id as text, and nicknames and notes store only the
                // value.
                DeviceHelper.AndroidHelper.SingleItem item = new DeviceHelper.AndroidHelper.SingleItem();
                item.setId(p.Id);
                item.value = p.Value;
                item.is_primary = p.Primary;
                raw.sipAddresses = raw.addItem<DeviceHelper.AndroidHelper.SingleItem>(raw.sipAddresses, item);
            }

            foreach (IContactGroupProperty p in this.contact.Groups)
            {
                DeviceHelper.AndroidHelper.SingleItem item = new DeviceHelper.AndroidHelper.SingleItem();
                item.setId(p.Id);
                item.value = p.GroupId.ToString();
                raw.groupIds = raw.addItem<DeviceHelper.AndroidHelper.SingleItem>(raw.groupIds, item);
            }

            foreach (IContactNormalProperty p in this.contact.Websites)
            {
                DeviceHelper.AndroidHelper.SingleItem item = new DeviceHelper.AndroidHelper.SingleItem();
                item.setId(p.Id);
                item.value = p.Value;
                item.is_primary = p.Primary;
                raw.websites = raw.addItem<DeviceHelper.AndroidHelper.SingleItem>(raw.websites, item);
            }

            foreach (IContactStringProperty p in this.contact.NickNames)
            {
                DeviceHelper.AndroidHelper.SingleItem item = new DeviceHelper.AndroidHelper.SingleItem();
                item.setId(p.Id);
                item.value = p.Value;
                raw.nickNames = raw.addItem<DeviceHelper.AndroidHelper.SingleItem>(raw.nickNames, item);
            }

            foreach (IContactStringProperty p in this.contact.Notes)
            {
                DeviceHelper.AndroidHelper.SingleItem item = new DeviceHelper.AndroidHelper.SingleItem();
                item.setId(p.Id);
                item.value = p.Value;
                raw.notes = raw.addItem<DeviceHelper.AndroidHelper.SingleItem>(raw.notes, item);
            }

            return raw;
        }

        /// <summary>
        /// The response callback and the item callback get the same status and user state, the
        /// second one also carrying the action chosen at construction. The base handler runs last.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            if (callback != null) callback(this, new IQResponseEventArgs(e.Status, e.UserState));
            if (completed != null) completed(this, new SyncItemCompletedEventArgs(e, action));
            base.OnCompleted(e);            
        }

        public Contact Contact
        {
            get { return contact; }
        }

        public bool WithCount
        {
            get { return true; }
        }
    }

    /// <summary>
    /// 批量保存联系人
    /// </summary>
    class BatchContactSaveTask : AsyncTask
    {
        /// <summary>
        /// One scheduler is shared by all batch tasks. The constructor adds each batch to it, so
        /// creating a batch is enough to queue it.
        /// </summary>
        private static readonly SingleAsyncTaskScheduler scheduler = new SingleAsyncTaskScheduler();

        private SyncItemCompletedHandler completed;
        private ICollection<ContactSaveTask> tasks;

        /// <summary>
        /// No Start call is made. Registering with the shared scheduler is what gets the batch run.
        /// </summary>
        public BatchContactSaveTask(ICollection<ContactSaveTask> tasks, SyncItemCompletedHandler completed, object userState)
        {
            this.tasks = tasks;
            this.completed = completed;

            this.userState = userState;

            scheduler.Add(this);
        }

        /// <summary>
        /// Waits on the shared scheduler, passing -1, and returns its result. It covers every
        /// queued batch, not one in particular.
        /// </summary>
        public static bool WaitBatchDone()
        {
            return scheduler.WaitDone(-1);
        }

        protected override bool OnWork(object workUserState)
        {
            // An empty collection skips all manager calls but still returns true, so completion
            // still fires for the batch.
            if (tasks.Count > 0)
            {
                List<DeviceHelper.AndroidHelper.TRawContact> insertions = new List<DeviceHelper.AndroidHelper.TRawContact>();
                List<DeviceHelper.AndroidHelper.TRawContact> deletions = new List<DeviceHelper.AndroidHelper.TRawContact>();
                List<DeviceHelper.AndroidHelper.TRawContact> updations = new List<DeviceHelper.AndroidHelper.TRawContact>();
                // The inner tasks are never run themselves. Only their raw contacts are gathered
                // and sorted by state, and contacts in any other state are left out of all three
                // lists.
                foreach (ContactSaveTask task in tasks)
                {
                    DeviceHelper.AndroidHelper.TRawContact raw = task.GetRawContactFromContact();
                    switch (task.Contact.ItemState)
                    {
                        case DataItemState.Inserted:
                            (raw).state = DeviceHelper.AndroidHelper.EIState.Inserted;
                            insertions.Add(raw);
                            break;
                        case DataItemState.Deleting:
                            (raw).state = DeviceHelper.AndroidHelper.EIState.Deleted;
                            deletions.Add(raw);
                            break;
                        case DataItemState.Updated:
                            (raw).state = DeviceHelper.AndroidHelper.EIState.Updated;
                            updations.Add(raw);
                            break;
                    }
                }

                // Inserts, then updates, then deletes run under the same lock that single saves
                // use. Each call gets its list even when it is empty.
                lock (DeviceHelper.AndroidHelper.LocalContactManager.Instance)
                {
                    DeviceHelper.AndroidHelper.LocalContactManager.Instance.BatchInsert(insertions);
                    DeviceHelper.AndroidHelper.LocalContactManager.Instance.BatchUpdate(updations);
                    DeviceHelper.AndroidHelper.LocalContactManager.Instance.BatchDeletes(deletions);
                }
            }

            return true;
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            // Each inner task receives the batch's completion arguments, so every contact reports
            // the batch's status, and their callbacks run before the batch's own handler.
            foreach (ContactSaveTask task in tasks)
            {
                task.FireCompleted(e);
            }
            base.OnCompleted(e);
        }
    }
}
