using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Provider;
using Xunit;
using ZALRELIN.DeviceHelper.AndroidHelper;

namespace ZALRELIN.Device.Tests
{
    public class LocalContactManagerTests
    {
        readonly LocalContactManager manager;
        readonly ContentResolver resolver = StandInPhone.App.ContentResolver;

        public LocalContactManagerTests()
        {
            LocalContactManager.Init(StandInPhone.App);
            manager = LocalContactManager.Instance;
        }

        static TRawContact NewContact(string given, string family, string number)
        {
            TRawContact c = new TRawContact();
            c.names = new TPersonName { givenName = given, familyName = family };
            c.numbers = c.addItem(c.numbers, new TypeItem { type = "2", value = number });
            return c;
        }

        TRawContact Load(TRawContact c, bool isQuick = false)
        {
            return manager.query(isQuick).SingleOrDefault(x => x.id == c.id);
        }

        long NewGroup(string title)
        {
            ContentValues values = new ContentValues();
            values.Put("title", title);
            return ContentUris.ParseId(resolver.Insert(ContactsContract.Groups.ContentUri, values));
        }

        /// <summary>
        /// A 24-bit BMP of w x h pixels (w * 3 a multiple of 4).
        /// </summary>
        static byte[] Bmp(int w, int h)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write((byte)'B');
            bw.Write((byte)'M');
            bw.Write(54 + w * h * 3);
            bw.Write(0);
            bw.Write(54);
            bw.Write(40);
            bw.Write(w);
            bw.Write(h);
            bw.Write((short)1);
            bw.Write((short)24);
            bw.Write(new byte[24]);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    bw.Write(new[] { (byte)x, (byte)y, (byte)(x ^ y) });
                }
            }
            return ms.ToArray();
        }

        [Fact]
        public void AContactInsertedOnThePhoneComesBackFromQueryWithAllItsDetails()
        {
            long group = NewGroup("Friends");
            TRawContact c = NewContact("Ada", "Lovelace", "555-0100");
            c.starred = "1";
            c.numbers = c.addItem(c.numbers, new TypeItem { type = "1", value = "555-0101", is_primary = 1 });
            c.emails = c.addItem(c.emails, new TypeItem { type = "1", value = "ada@example.org" });
            c.ims = c.addItem(c.ims, new TypeItem { type = "5", value = "ada.im" });
            c.events = c.addItem(c.events, new TypeItem { type = "3", value = "1815-12-10" });
            c.addresses = c.addItem(c.addresses, new TAddress { type = "1", street = "12 St James's Square", city = "London", postcode = "SW1", country = "UK" });
            c.organizations = c.addItem(c.organizations, new TOrganization { type = "1", company = "Analytical Engines", title = "Analyst" });
            c.groupIds = c.addItem(c.groupIds, new SingleItem { value = group.ToString() });
            c.websites = c.addItem(c.websites, new SingleItem { value = "https://example.org/ada" });
            c.nickNames = c.addItem(c.nickNames, new SingleItem { value = "Enchantress of Numbers" });
            c.notes = c.addItem(c.notes, new SingleItem { value = "First programmer" });
            c.sipAddresses = c.addItem(c.sipAddresses, new SingleItem { value = "ada@sip.example.org" });
            c.icon = new TPersonIcon { data = new byte[] { 0xFF, 0xD8, 1, 2, 3 } };

            Assert.Equal(1, manager.insert(c));
            TRawContact back = Load(c);

            Assert.Equal("1", back.starred);
            Assert.Equal("Ada Lovelace", back.names.displayName);
            Assert.Equal(new[] { "2:555-0100", "1:555-0101" }, back.numbers.Select(n => n.type + ":" + n.value));
            Assert.Equal(1, back.numbers[1].is_primary);
            Assert.Equal("ada@example.org", back.emails.Single().value);
            Assert.Equal("5:ada.im", back.ims.Select(i => i.type + ":" + i.value).Single());
            Assert.Equal("3:1815-12-10", back.events.Select(e => e.type + ":" + e.value).Single());
            Assert.Equal(new[] { "1", "12 St James's Square", "London", "SW1", "UK" },
                back.addresses.Select(a => new[] { a.type, a.street, a.city, a.postcode, a.country }).Single());
            Assert.Equal("Analytical Engines/Analyst/1", back.organizations.Select(o => o.company + "/" + o.title + "/" + o.type).Single());
            Assert.Equal(group.ToString(), back.groupIds.Single().value);
            Assert.Equal("https://example.org/ada", back.websites.Single().value);
            Assert.Equal("Enchantress of Numbers", back.nickNames.Single().value);
            Assert.Equal("First programmer", back.notes.Single().value);
            Assert.Equal("ada@sip.example.org", back.sipAddresses.Single().value);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, back.icon.data);
        }

        [Fact]
        public void EachInsertedItemKeepsItsOwnColumnsAndACustomImProtocolStaysCustom()
        {
            TRawContact c = NewContact("Mary", "Somerville", "555-0800");
            c.numbers = c.addItem(c.numbers, new TypeItem { type = "1", value = "" });
            c.ims = c.addItem(c.ims, new TypeItem { type = "Signal", value = "mary.sig" });
            c.addresses = c.addItem(c.addresses, new TAddress { type = "1", street = "1 Chelsea Row", city = "London" });
            c.addresses = c.addItem(c.addresses, new TAddress { type = "2", city = "Naples" });

            manager.insert(c);
            TRawContact back = Load(c);

            Assert.Equal("555-0800", back.numbers.Single().value);
            Assert.Equal("Signal:mary.sig", back.ims.Select(i => i.type + ":" + i.value).Single());
            Assert.Equal(new[] { "London/1 Chelsea Row", "Naples/" }, back.addresses.Select(a => a.city + "/" + a.street));
        }

        [Fact]
        public void UpdateWritesTheChangedItemsAndReadsBackTheDisplayName()
        {
            TRawContact c = NewContact("Grace", "Hopper", "555-0200");
            c.numbers = c.addItem(c.numbers, new TypeItem { type = "1", value = "555-0201" });
            manager.insert(c);
            TRawContact loaded = Load(c);

            loaded.names.givenName = "Grace Brewster";
            loaded.names.displayName = string.Empty;
            loaded.numbers[0].value = "555-0299";
            loaded.numbers[0].state = EIState.update;
            loaded.numbers[1].state = EIState.delete;
            loaded.emails = loaded.addItem(loaded.emails, new TypeItem { type = "2", value = "grace@example.org", state = EIState.insert });

            Assert.True(manager.update(loaded) >= 4);
            Assert.Equal("Grace Brewster Hopper", loaded.names.displayName);
            TRawContact back = Load(c);
            Assert.Equal("Grace Brewster Hopper", back.names.displayName);
            Assert.Equal("555-0299", back.numbers.Single().value);
            Assert.Equal("grace@example.org", back.emails.Single().value);
        }

        [Fact]
        public void DeleteHidesTheContactAndDropsItsData()
        {
            TRawContact c = NewContact("Alan", "Turing", "555-0300");
            manager.insert(c);

            Assert.True(manager.delete(c) > 1);
            Assert.Null(Load(c));
            ICursor data = resolver.Query(ContactsContract.Data.ContentUri, new[] { "_id" }, "raw_contact_id = " + c.id, null, null);
            Assert.Equal(0, data.Count);
        }

        [Fact]
        public void BatchInsertSlicesRawAndDetailRowsUnderTheProvidersBatchLimit()
        {
            // 520 raw contacts (batches of 400 and 120) and 1040 detail rows (batches of 300); the
            // provider refuses more than 500 operations in one batch.
            List<TRawContact> raws = Enumerable.Range(0, 520).Select(i => NewContact("Given" + i, "Family" + i, "555-1" + i)).ToList();

            manager.BatchInsert(raws);

            Dictionary<string, TRawContact> all = manager.query(false).ToDictionary(x => x.id);
            for (int i = 0; i < raws.Count; i++)
            {
                TRawContact back = all[raws[i].id];
                Assert.Equal("Given" + i + " Family" + i, back.names.displayName);
                Assert.Equal("555-1" + i, back.numbers.Single().value);
            }
        }

        [Fact]
        public void BatchUpdateAndBatchDeletesChangeManyContactsAtOnce()
        {
            List<TRawContact> raws = manager.BatchInsert(Enumerable.Range(0, 260).Select(i => NewContact("Old" + i, "Name", "555-2" + i)).ToList());
            Dictionary<string, TRawContact> loaded = manager.query(false).ToDictionary(x => x.id);
            List<TRawContact> changed = raws.Select(r => loaded[r.id]).ToList();
            foreach (TRawContact c in changed)
            {
                c.names.givenName = c.names.givenName.Replace("Old", "New");
                c.names.displayName = string.Empty;
                c.numbers[0].value += "9";
                c.numbers[0].state = EIState.update;
            }

            // Two operations a contact: 520 in batches of 100.
            manager.BatchUpdate(changed);

            Dictionary<string, TRawContact> after = manager.query(false).ToDictionary(x => x.id);
            for (int i = 0; i < raws.Count; i++)
            {
                Assert.Equal("New" + i + " Name", after[raws[i].id].names.displayName);
                Assert.Equal("555-2" + i + "9", after[raws[i].id].numbers.Single().value);
            }

            Assert.Equal(3, manager.BatchDeletes(raws.Take(3).ToList()));
            List<TRawContact> left = manager.query(false);
            Assert.DoesNotContain(left, x => raws.Take(3).Any(r => r.id == x.id));
            Assert.Contains(left, x => x.id == raws[3].id);
        }

        [Fact]
        public void APhotoOverHalfAMegabyteIsStoredAsASmallJpeg()
        {
            byte[] photo = Bmp(420, 420);
            Assert.True(photo.Length > 512 * 1024);
            TRawContact c = NewContact("Big", "Photo", "555-0400");
            c.icon = new TPersonIcon { data = photo };

            manager.insert(c);

            byte[] stored = Load(c).icon.data;
            Assert.True(stored.Length < 64 * 1024);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, stored.Take(2));
        }

        [Fact]
        public void ALargePhotoThatIsNoImageIsStoredAsItCame()
        {
            byte[] photo = Enumerable.Range(0, 600 * 1024).Select(i => (byte)(i * 7)).ToArray();
            TRawContact c = NewContact("Not", "Image", "555-0500");
            c.icon = new TPersonIcon { data = photo };

            manager.insert(c);

            Assert.Equal(photo, Load(c).icon.data);
        }

        [Fact]
        public void QuickQueryKeepsTheBirthdayTheFirstNicknameAndNoPhotoBytes()
        {
            TRawContact c = NewContact("Quick", "Look", "555-0600");
            c.events = c.addItem(c.events, new TypeItem { type = "1", value = "2001-01-01" });
            c.events = c.addItem(c.events, new TypeItem { type = "3", value = "1980-02-02" });
            c.nickNames = c.addItem(c.nickNames, new SingleItem { value = "Q" });
            c.nickNames = c.addItem(c.nickNames, new SingleItem { value = "QL" });
            c.addresses = c.addItem(c.addresses, new TAddress { type = "1", city = "Paris" });
            c.icon = new TPersonIcon { data = new byte[] { 1, 2, 3 } };
            manager.insert(c);

            TRawContact quick = Load(c, true);

            Assert.Equal("1980-02-02", quick.events.Single().value);
            Assert.Equal("Q", quick.nickNames.Single().value);
            Assert.Null(quick.addresses);
            Assert.NotNull(quick.icon.id);
            Assert.Null(quick.icon.data);
        }

        [Fact]
        public void MembershipOfAGroupDeletedSinceTheLastQueryIsDropped()
        {
            long kept = NewGroup("Work");
            long gone = NewGroup("Old team");
            TRawContact c = NewContact("In", "Groups", "555-0700");
            c.groupIds = c.addItem(c.groupIds, new SingleItem { value = kept.ToString() });
            c.groupIds = c.addItem(c.groupIds, new SingleItem { value = gone.ToString() });
            manager.insert(c);
            Assert.Equal(2, Load(c).groupIds.Count);

            resolver.Delete(ContentUris.WithAppendedId(ContactsContract.Groups.ContentUri, gone), null, null);

            Assert.Equal(kept.ToString(), Load(c).groupIds.Single().value);
        }
    }
}
