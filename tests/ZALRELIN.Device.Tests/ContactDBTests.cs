using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.iCloudBackupAndSync;
using ZALRELIN.Device.iCloudBackupAndSync.Contacts;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.Tests
{
    public class ContactDBTests
    {
        /// <summary>
        /// A backup's AddressBook.sqlitedb, AddressBookImages.sqlitedb and Accounts3.sqlite: Ann
        /// (local store) with two numbers, an e-mail, an address, a birthday, the group Family
        /// and a thumbnail; Bob in an Exchange store whose account is described as "Work Mail".
        /// </summary>
        internal static ContactManager CreateBackup(TestDb db)
        {
            BackupFileInfo backup = new BackupFileInfo(db.Folder);
            string folder = db.Folder + "/";
            db.Create(backup.ContactDBFullPath.Substring(folder.Length),
                "create table ABStore (ROWID integer primary key, Name text, Type integer, ExternalIdentifier text, ConstraintsPath text, " +
                    "ExternalModificationTag text, ExternalSyncTag text, AccountID integer)",
                "insert into ABStore values (1, 'Local', 0, null, null, null, null, null), (2, 'Exchange', 1, 'ex', null, null, null, 1)",
                "create table ABAccount (ROWID integer primary key, AccountIdentifier text)",
                "insert into ABAccount values (1, 'ACC-1')",
                "create table ABPerson (ROWID integer primary key, First text, Last text, Middle text, FirstPhonetic text, MiddlePhonetic text, " +
                    "LastPhonetic text, Organization text, Department text, Note text, Kind integer, Birthday text, JobTitle text, Nickname text, " +
                    "Prefix text, Suffix text, FirstSort text, LastSort text, CreationDate integer, ModificationDate integer, ExternalIdentifier text, " +
                    "StoreID integer, DisplayName text, ExternalModificationTag text, ExternalUUID text, FirstSortSection text, LastSortSection text, " +
                    "FirstSortLanguageIndex integer, LastSortLanguageIndex integer, PersonLink integer, ImageURI text, IsPreferredName integer)",
                "insert into ABPerson (ROWID, First, Last, Organization, JobTitle, Note, Nickname, Birthday, CreationDate, StoreID, ExternalUUID) " +
                    "values (1, 'Ann', 'Lee', 'Acme', 'CEO', 'met at school', 'Annie', '0', 600000000, 1, 'ANN-UUID')",
                "insert into ABPerson (ROWID, First, StoreID, ExternalUUID) values (2, 'Bob', 2, 'BOB-UUID')",
                "create table ABGroup (ROWID integer primary key, Name text, ExternalIdentifier text, StoreID integer, ExternalUUID text, ExternalModificationTag text)",
                "insert into ABGroup values (1, 'Family', null, 1, 'FAMILY-UUID', null)",
                "create table ABGroupMembers (UID integer primary key, group_id integer, member_id integer)",
                "insert into ABGroupMembers values (1, 1, 1)",
                "create table ABMultiValueLabel (value text)",
                "insert into ABMultiValueLabel (rowid, value) values (1, '_$!<Mobile>!$_'), (2, '_$!<Home>!$_'), (3, 'Cabin')",
                "create table ABMultiValue (UID integer primary key, record_id integer, property integer, identifier integer, label integer, value text)",
                "insert into ABMultiValue values (1, 1, 3, 0, 1, '+1 555 0100'), (2, 1, 3, 1, 3, '+1 555 0199'), (3, 1, 4, 0, 2, 'ann@example.com'), " +
                    "(4, 1, 5, 0, 2, null)",
                "create table ABMultiValueEntryKey (value text)",
                "insert into ABMultiValueEntryKey (rowid, value) values (1, 'Street'), (2, 'City'), (3, 'ZIP'), (4, 'CountryCode')",
                "create table ABMultiValueEntry (parent_id integer, key integer, value text)",
                "insert into ABMultiValueEntry values (4, 1, '1 Main St'), (4, 2, 'Springfield'), (4, 3, '12345'), (4, 4, 'us')");
            db.Create(backup.ContactImageDBFullPath.Substring(folder.Length),
                "create table ABThumbnailImage (record_id integer, data blob)",
                "create table ABFullSizeImage (record_id integer, data blob)",
                "insert into ABThumbnailImage values (1, null)",
                "insert into ABFullSizeImage values (1, x'0102')");
            db.Create(backup.ContactAccountDBFullPath.Substring(folder.Length),
                "create table ZACCOUNT (ZIDENTIFIER text, ZACCOUNTDESCRIPTION text)",
                "insert into ZACCOUNT values ('ACC-1', 'Work Mail')");
            return new ContactManager(new iCloudBackupAndSyncDevice(backup, new Version(12, 0)));
        }

        static void Load(ContactManager manager)
        {
            LoadContactDBTask task = new LoadContactDBTask(manager);
            task.Start();
            Assert.True(task.WaitDone(10000));
            Assert.True(task.IsSuccessCompleted, task.ErrorText);
        }

        [Fact]
        public void ReadsContactsWithTheirValuesGroupsAndPhotos()
        {
            using (TestDb db = new TestDb())
            {
                ContactManager manager = CreateBackup(db);
                Load(manager);

                Assert.Equal(new[] { "Local", "Work Mail" }, manager.Accounts.Select(a => a.Name));
                Assert.Equal(new[] { true, false }, manager.Accounts.Select(a => a.CanAdd));
                ContactGroup family = manager.Groups.Cast<ContactGroup>().Single();
                Assert.Equal("Family", family.Name);
                Assert.Equal(new[] { "1" }, family.Record.members);

                Contact ann = manager.Contacts.Cast<Contact>().Single(c => c.GivenName == "Ann");
                Assert.Equal("Ann Lee", ann.FullName);
                Assert.Equal("Local", ann.AccountName);
                Assert.Equal(new[] { "+1 555 0100", "+1 555 0199" }, ann.PhoneNumbers.Select(p => p.Value));
                Assert.Equal(new[] { ((int)PropertyLabelId.Mobile).ToString(), "Cabin" }, ann.PhoneNumbers.Select(p => p.Name));
                Assert.Contains("Cabin", manager.Labels);
                Assert.Equal("ann@example.com", ann.Emails.Single().Value);
                IAddressProperty address = ann.Addresses.Single();
                Assert.Equal(new[] { "1 Main St", "Springfield", "12345", "us" }, new[] { address.Street, address.City, address.PostalCode, address.ExtendedData });
                Assert.Equal("Family", ann.Groups.Single().Name);
                Assert.Equal(new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc), ann.Dates.Single().Value);
                Assert.Equal("CEO", ann.Organizations.Single().Title);
                Assert.Equal(new byte[] { 1, 2 }, ann.PictureData);
                Assert.Equal(DataItemState.Unchanged, ann.ItemState);

                Contact bob = manager.Contacts.Cast<Contact>().Single(c => c.GivenName == "Bob");
                Assert.Equal("Work Mail", bob.AccountName);
            }
        }

        [Fact]
        public void AContactAlreadySyncedKeepsItsDataAndTakesTheBackupPhoto()
        {
            using (TestDb db = new TestDb())
            {
                ContactManager manager = CreateBackup(db);
                Contact synced = new Contact(manager);
                synced.GivenName = "Annie";
                synced.ExternalUUID = "ANN-UUID";
                synced.Record.Key = "1";
                manager.Contacts.ListAdd(synced);
                synced.AcceptChanges();

                Load(manager);

                Assert.Equal(2, manager.Contacts.Count);
                Assert.Equal("Annie", synced.GivenName);
                Assert.Equal(new byte[] { 1, 2 }, synced.PictureData);
                Assert.Equal("Family", synced.Groups.Single().Name);
            }
        }
    }
}
