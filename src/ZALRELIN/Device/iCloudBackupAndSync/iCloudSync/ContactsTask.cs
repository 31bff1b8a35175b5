using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using ZALRELIN.Common;
using ZALRELIN.Net;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Loads the account's contacts from the contacts service ("/co/startup") into the contact
    /// manager, replacing what it held. Each labelled value comes as { label, field }; an
    /// address's and an IM account's field is an object of their own.
    /// </summary>
    internal class ContactsTask : iCloudSyncRequestTask
    {
        private readonly ContactManager contactManager;

        public ContactsTask(ContactManager contactManager, string baseUrl, params RequestParameter[] parameters)
            : base(baseUrl + "/co/startup", parameters)
        {
            this.contactManager = contactManager;
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Trace("sync ContactsTask OnWork.");
            contactManager.Contacts.ListClear();
            contactManager.Contacts.SetSyncState(SyncState.Syncing);
            bool success = base.OnWork(workUserState);
            if (success)
            {
                JArray contacts = jresponse["contacts"] as JArray;
                if (contacts != null)
                {
                    foreach (JToken token in contacts)
                    {
                        contactManager.Contacts.ListAdd(Parse(token));
                    }
                }
                contactManager.Contacts.AcceptChanges();
            }
            contactManager.Contacts.SetSyncState(success ? SyncState.Synced : SyncState.SyncError);
            Loger.Trace("sync ContactsTask OnWork end." + success + ",errorCode:" + ErrorCode);
            return success;
        }

        private Contact Parse(JToken token)
        {
            Contact contact = new Contact(contactManager);
            contact.ExternalUUID = token.Value<string>("contactId");
            contact.GivenName = token.Value<string>("firstName");
            contact.MiddleName = token.Value<string>("middleName");
            contact.FamilyName = token.Value<string>("lastName");
            contact.Prefix = token.Value<string>("prefix");
            contact.Suffix = token.Value<string>("suffix");
            contact.GivenPronunciation = token.Value<string>("phoneticFirstName");
            contact.FamilyPronunciation = token.Value<string>("phoneticLastName");
            string birthday = token.Value<string>("birthday");
            DateTime date;
            if (DateTime.TryParseExact(birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                contact.Record.birthday = date;
            }
            if (token["companyName"] != null || token["jobTitle"] != null)
            {
                contact.Organizations.Add("work", token.Value<string>("companyName"), token.Value<string>("jobTitle")).Department = token.Value<string>("department");
            }
            if (!string.IsNullOrEmpty(token.Value<string>("nickName")))
            {
                contact.NickNames.Add(token.Value<string>("nickName"));
            }
            if (!string.IsNullOrEmpty(token.Value<string>("notes")))
            {
                contact.Notes.Add(token.Value<string>("notes"));
            }
            foreach (JToken value in Values(token, "phones"))
            {
                contact.PhoneNumbers.Add(value.Value<string>("label"), value.Value<string>("field"));
            }
            foreach (JToken value in Values(token, "emailAddresses"))
            {
                contact.Emails.Add(value.Value<string>("label"), value.Value<string>("field"));
            }
            foreach (JToken value in Values(token, "urls"))
            {
                contact.Websites.Add(value.Value<string>("label"), value.Value<string>("field"));
            }
            foreach (JToken value in Values(token, "relatedNames"))
            {
                contact.RelatedContacts.Add(value.Value<string>("label"), value.Value<string>("field"));
            }
            foreach (JToken value in Values(token, "ims"))
            {
                JToken field = value["field"];
                contact.IMAddresses.Add(value.Value<string>("label"), field.Value<string>("userName")).ServiceProvider = field.Value<string>("IMService");
            }
            foreach (JToken value in Values(token, "streetAddresses"))
            {
                JToken field = value["field"];
                IAddressProperty address = contact.Addresses.Add(value.Value<string>("label"));
                address.Street = field.Value<string>("street");
                address.City = field.Value<string>("city");
                address.Province = field.Value<string>("state");
                address.PostalCode = field.Value<string>("postalCode");
                address.Country = field.Value<string>("country");
                address.CountryCode = field.Value<string>("countryCode");
            }
            contact.FullName = string.Join(" ", new string[] { contact.GivenName, contact.MiddleName, contact.FamilyName }).Replace("  ", " ").Trim();
            return contact;
        }

        private static JArray Values(JToken token, string name)
        {
            return token[name] as JArray ?? new JArray();
        }

        public override RequestType RequestType
        {
            get { return RequestType.Contacts; }
        }
    }
}
