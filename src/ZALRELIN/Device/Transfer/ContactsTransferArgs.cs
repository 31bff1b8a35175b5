using System;
using System.Collections.Generic;
using System.Threading;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// What the contacts of one transfer share: the source's accounts and groups, the
    /// destination's account new contacts go to, and the destination's contacts by duplicate key.
    /// </summary>
    internal class ContactsTransferArgs
    {
        /// <summary>
        /// The destination account that takes new contacts: its first local account that can add
        /// contacts, else its first account that can.
        /// </summary>
        public string defaultAccountName;
        private IMobileDevice sourceDevice;
        private Dictionary<string, IContact> duplicateDict = new Dictionary<string, IContact>();
        private int duplicatedCount;

        public ContactsTransferArgs(IMobileDevice sourceDevice, IMobileDevice destDevice, bool skipDuplicate)
        {
            this.sourceDevice = sourceDevice;
            foreach (IContactAccount account in destDevice.ContactManager.Accounts)
            {
                if (account.CanAdd && (defaultAccountName == null || account.Kind == AccountKind.Local))
                {
                    defaultAccountName = account.Name;
                    if (account.Kind == AccountKind.Local)
                        break;
                }
            }
            if (skipDuplicate)
            {
                IContactList contacts = destDevice.ContactManager.Contacts;
                lock (contacts.SyncRoot)
                {
                    foreach (IContact contact in contacts)
                    {
                        if (contact.ItemState != DataItemState.Deleted)
                            duplicateDict[MakeDuplicateKey(contact)] = contact;
                    }
                }
            }
        }

        public int DuplicatedCount
        {
            get { return duplicatedCount; }
        }

        public void IncDuplicatedCount()
        {
            Interlocked.Increment(ref duplicatedCount);
        }

        /// <summary>
        /// A destination contact with the same name and phone numbers.
        /// </summary>
        public bool FindDuplicateItem(IContact contact, out IContact destContact)
        {
            lock (duplicateDict)
                return duplicateDict.TryGetValue(MakeDuplicateKey(contact), out destContact);
        }

        /// <summary>
        /// The kind of the source account of that name; a contact of no account is local.
        /// </summary>
        public AccountKind GetSourceAccountType(string accountName)
        {
            if (string.IsNullOrEmpty(accountName))
                return AccountKind.Local;
            IContactAccount account = sourceDevice.ContactManager.Accounts.Find(accountName);
            return account != null ? account.Kind : AccountKind.Unknown;
        }

        /// <summary>
        /// True when some source group of the account has members.
        /// </summary>
        public bool IsAnyAccountGroupContainsContacts(string accountName)
        {
            foreach (IContactGroup group in sourceDevice.ContactManager.Groups)
            {
                if (TransferUtils.SameText(group.AccountName, accountName) && group.MemberCount > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The full name and the phone numbers, without spaces and hyphens, lower-cased.
        /// </summary>
        private static string MakeDuplicateKey(IContact contact)
        {
            string key = StringUtils.SafeReplace(contact.FullName, new string[] { " ", "-" }, string.Empty) ?? string.Empty;
            foreach (IContactNormalProperty phone in contact.PhoneNumbers)
                key += "_" + StringUtils.SafeReplace(phone.Value, new string[] { " ", "-" }, string.Empty);
            return key.ToLowerInvariant();
        }
    }
}
