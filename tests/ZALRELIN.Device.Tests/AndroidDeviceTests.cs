using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// The Android device as the program opens it: DeviceManager finds the stand-in phone over adb,
    /// makes its AndroidDevice and opens the session to its app; the jobs run from there.
    /// </summary>
    [Collection("Phone")]
    public class AndroidDeviceTests
    {
        private const int Timeout = 20000;

        private readonly AdbFixture fixture;

        public AndroidDeviceTests(AdbFixture fixture)
        {
            this.fixture = fixture;
        }

        private static XElement Record(params object[] fields)
        {
            return new XElement("item", fields);
        }

        [Fact]
        public void OpenedDeviceReadsItsInfoStorageAndStatistics()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("contact", Record(new XElement("name", "Ann")), Record(new XElement("name", "Bob")));
                phone.Seed("calllog", Record(new XElement("number", "555")));
                phone.Seed("thread", Record(new XElement("address", "555")));
                phone.Seed("sms", Record(new XElement("threadid", 1), new XElement("body", "hi")));
                Assert.True(phone.WaitConnected());
                AndroidDevice device = phone.Device;
                Assert.Contains(device, DeviceManager.Devices.Cast<IMobileDevice>());
                Assert.True(device.DaemonManager.Exists);
                Assert.Equal("1.2", device.DaemonManager.Version);

                Assert.True(device.DeviceInfo.Load(null, null).WaitDone(Timeout));
                Assert.Equal("Pixel 3", device.DeviceInfo.Model);
                Assert.Equal(new Version(9, 0), device.DeviceInfo.OSVersionCode);

                Assert.True(device.StorageInfos.Load(null, null).WaitDone(Timeout));
                Assert.Equal(64L << 20, device.StorageInfos.Memory.Total);
                Assert.Equal(32L << 20, device.StorageInfos.Card.Total);
                Assert.Equal(StorageMountState.Unmounted, device.StorageInfos.ExternalCard.MountState);
                Assert.True(device.IsStorageExists);

                Assert.True(device.Statistics.Load(null, null).WaitDone(Timeout));
                Assert.Equal(2, device.Statistics.Contacts.Count);
                Assert.Equal(1, device.Statistics.Calllog.Count);
                Assert.Equal(1, device.Statistics.Sms.Count);
                Assert.Equal(0, device.Statistics.Events.Count);
            }
        }

        [Fact]
        public void ContactsLoadWithGroupsAndAccountsAndSaveAnAddChangeAndDelete()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("group", Record(new XElement("name", "Friends")));
                phone.Seed("account", Record(new XElement("name", "Phone"), new XElement("type", "LOCAL")));
                phone.Seed("contact",
                    Record(new XElement("name", "Ann"), new XElement("groups", new XElement("id", 7), new XElement("groupid", 1)),
                        new XElement("numbers", new XElement("id", 8), new XElement("name", "mobile"), new XElement("value", "111"))),
                    Record(new XElement("name", "Bob")));
                Assert.True(phone.WaitConnected());
                ContactManager contacts = phone.Device.ContactManager;

                Assert.True(contacts.Load(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "Ann", "Bob" }, contacts.Contacts.Select(c => c.FullName));
                Assert.Equal(1, contacts.Groups.Find("Friends").MemberCount);
                Assert.Equal(AccountKind.Local, contacts.Accounts.Find("Phone").Kind);
                Assert.Same(contacts.Contacts.Find(1), contacts.Contacts.FindByNumber("111"));

                IContact carl = contacts.Contacts.Add("Carl", null, "Day");
                carl.PhoneNumbers.Add("work", "222");
                carl.Groups.Add(1);
                IContact ann = contacts.Contacts.Find(1);
                ann.PhoneNumbers[0].Value = "112";
                ann.PhoneNumbers[0].SetModified();
                ann.FullName = "Anna";
                IContactDateProperty birthday = ann.Dates.Add("birthday", new DateTime(2000, 1, 2));
                contacts.Contacts.Find(2).Delete();
                Assert.True(contacts.Contacts.Save(null, null).WaitDone(Timeout));

                XElement[] stored = phone.Records("contact");
                Assert.Equal(new[] { "Anna", "Carl" }, stored.Select(c => (string)(c.Element("name") ?? c.Element("givenname"))));
                Assert.Equal("112", (string)stored[0].Element("numbers").Element("value"));
                Assert.Equal((int)stored[0].Element("dates").Element("id"), birthday.Id);
                Assert.Equal("222", (string)stored[1].Element("numbers").Element("value"));
                Assert.Equal(carl.Id, (int)stored[1].Element("id"));
                Assert.Equal(DataItemState.Unchanged, carl.ItemState);
                Assert.Empty(contacts.Contacts.GetChanges());
            }
        }

        [Fact]
        public void SmsLoadByThreadAndSaveAChangeAnAddAndADelete()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("thread", Record(new XElement("address", "555"), new XElement("date", 1000)));
                phone.Seed("sms",
                    Record(new XElement("threadid", 1), new XElement("address", "555"), new XElement("body", "one"), new XElement("type", 1), new XElement("read", false)),
                    Record(new XElement("threadid", 1), new XElement("address", "555"), new XElement("body", "two"), new XElement("type", 2), new XElement("read", true)));
                Assert.True(phone.WaitConnected());
                ISmsManager sms = phone.Device.SmsManager;

                Assert.True(sms.Threads.Load(null, null).WaitDone(Timeout));
                ISmsThread thread = sms.Threads[0];
                Assert.Equal(new[] { "555" }, thread.Numbers);
                Assert.Equal(2, thread.MessageCount);
                Assert.Equal(1, thread.UnReadCount);
                Assert.Equal(SmsSendState.InBox, thread.Items[0].SendState);

                thread.Items[0].Read = true;
                thread.Items[0].SetModified();
                ISmsItem added = thread.Items.Add(SmsType.SMS, "555", "three");
                thread.Items[1].Delete();
                Assert.True(sms.Threads.Save(null, null).WaitDone(Timeout));

                XElement[] stored = phone.Records("sms");
                Assert.Equal(new[] { "one", "three" }, stored.Select(m => (string)m.Element("body")));
                Assert.Equal("true", (string)stored[0].Element("read"));
                Assert.Equal(added.Id, (int)stored[1].Element("id"));
                Assert.Equal(new[] { "one", "three" }, thread.Items.Cast<ISmsItem>().Select(m => m.Body));
                Assert.Empty(((SmsItemList)sms.AllSms).GetChanges());
            }
        }

        [Fact]
        public void FilesListDrivesAndFoldersAndArePutGotRenamedAndDeleted()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                Directory.CreateDirectory(phone.Local("/sdcard/DCIM"));
                File.WriteAllText(phone.Local("/sdcard/notes.txt"), "old");
                Assert.True(phone.WaitConnected());
                FileManager2 files = phone.Device.FileManager;

                Assert.True(files.Drives.Load(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "/data", "/sdcard" }, files.Drives.Cast<IDeviceDriveInfo>().Select(d => d.RootDirectory.FullName));
                Assert.Equal(32L << 20, files.Drives.Find("/sdcard").TotalSize);
                Assert.Same(files.Drives.Find("/sdcard"), files.Drives.Find("/sdcard/DCIM/a.txt"));

                string local = Path.Combine(fixture.Root, Guid.NewGuid().ToString("N") + ".txt");
                File.WriteAllText(local, "hello phone");
                Assert.True(files.PutFile("/sdcard/DCIM/a.txt", new LocalFile(local), null, null).WaitDone(Timeout));
                Assert.Equal("hello phone", File.ReadAllText(phone.Local("/sdcard/DCIM/a.txt")));
                Consumer got = new Consumer();
                Assert.True(files.GetFile("/sdcard/DCIM/a.txt", got, null, null).WaitDone(Timeout));
                Assert.Equal("hello phone", System.Text.Encoding.UTF8.GetString(got.Data.ToArray()));

                IDeviceFileInfoList contents = files.GetContents("/sdcard", null);
                Assert.Equal(new[] { "DCIM", "notes.txt" }, contents.Cast<IDeviceFileSystemInfo>().Select(i => i.Name).OrderBy(n => n));
                Assert.Equal(new[] { "a.txt" }, files.GetContents("/sdcard/DCIM", "*.txt").Cast<IDeviceFileSystemInfo>().Select(i => i.Name));
                IDeviceFileSystemInfo notes = contents.Find("/sdcard/notes.txt");
                notes.Name = "read.txt";
                ((IDataItem)contents.Find("/sdcard/DCIM")).Delete();
                Assert.True(contents.Save(null, null, null).WaitDone(Timeout));
                Assert.Equal("old", File.ReadAllText(phone.Local("/sdcard/read.txt")));
                Assert.False(Directory.Exists(phone.Local("/sdcard/DCIM")));

                Assert.True(files.Rename("/sdcard/read.txt", "/sdcard/done.txt"));
                Assert.True(files.Delete("/sdcard/done.txt"));
                Assert.False(files.Exists("/sdcard/done.txt"));
            }
        }

        [Fact]
        public void EmptyPhoneLoadsEmptyListsAndASaveWithoutChangesSendsNothing()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                Assert.True(phone.WaitConnected());
                ContactManager contacts = phone.Device.ContactManager;
                Assert.True(contacts.Load(null, null).WaitDone(Timeout));
                Assert.Empty(contacts.Contacts);
                Assert.Empty(contacts.Groups);
                Assert.Equal(SyncState.Loaded, contacts.Contacts.SyncState);
                Assert.True(phone.Device.SmsManager.Threads.Load(null, null).WaitDone(Timeout));
                Assert.Empty(phone.Device.SmsManager.Threads);

                Assert.True(contacts.Contacts.Save(null, null).WaitDone(Timeout));
                Assert.True(phone.Device.SmsManager.AllSms.Save(null, null).WaitDone(Timeout));
                Assert.Empty(phone.Records("contact"));
            }
        }

        [Fact]
        public void RefusedSaveFailsAndKeepsTheChangePending()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("contact", Record(new XElement("name", "Ann")));
                phone.Seed("thread", Record(new XElement("address", "555")));
                phone.Seed("sms", Record(new XElement("threadid", 1), new XElement("address", "555"), new XElement("body", "hi")),
                    Record(new XElement("threadid", 1), new XElement("address", "555"), new XElement("body", "on my way")));
                Assert.True(phone.WaitConnected());
                ContactList contacts = phone.Device.ContactManager.Contacts;
                Assert.True(contacts.Load(null, null).WaitDone(Timeout));
                ISmsManager sms = phone.Device.SmsManager;
                Assert.True(sms.Threads.Load(null, null).WaitDone(Timeout));
                phone.Store.Save("contact", new XElement("items"));
                XElement messages = phone.Store.Load("sms");
                messages.Elements().First().Remove();
                phone.Store.Save("sms", messages);

                IContact ann = contacts.Find(1);
                ann.FullName = "Anna";
                ann.SetModified();
                SyncItemCompletedEventArgs itemResult = null;
                Assert.False(contacts.Save(null, delegate(object sender, SyncItemCompletedEventArgs e) { itemResult = e; }, null).WaitDone(Timeout));
                Assert.Equal(SyncResult.Fail, itemResult.Result);
                Assert.Equal(404, itemResult.ErrorCode);
                Assert.Equal(DataItemState.Modified, ann.ItemState);
                Assert.Equal(SyncState.Saving, contacts.SyncState);

                // A message the phone no longer has cannot be deleted, though an edit in the same save
                // is sent.
                ISmsItem onMyWay = sms.Threads[0].Items[1];
                sms.Threads[0].Items[0].Delete();
                onMyWay.Read = false;
                onMyWay.SetModified();
                IAsyncTask removal = sms.AllSms.Save(null, null);
                Assert.False(removal.WaitDone(Timeout));
                Assert.Equal("No sms with id 1", removal.ErrorText);
                Assert.Equal(DataItemState.Unchanged, onMyWay.ItemState);
            }
        }

        [Fact]
        public void PhoneWithoutTheAppIsFoundButNotOpened()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture, false))
            {
                Assert.True(phone.WaitConnectEnded());
                Assert.Equal(DeviceConnectionStatus.Connected, phone.Device.Connection.Status);
                Assert.False(phone.Device.DaemonManager.Exists);
                Assert.False(phone.Device.Session.InSession);
                Assert.Contains(phone.Device, DeviceManager.Devices.Cast<IMobileDevice>());
            }
        }

        [Fact]
        public void LostSessionFailsTheLoadAndDropsTheConnection()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("contact", Record(new XElement("name", "Ann")));
                Assert.True(phone.WaitConnected());
                phone.App.Stop();

                ContactManager contacts = phone.Device.ContactManager;
                Assert.False(contacts.Load(null, null).WaitDone(Timeout));
                Assert.Equal(SyncState.Error, contacts.SyncState);
                Assert.True(SpinWait.SpinUntil(() => phone.Device.Connection.Status != DeviceConnectionStatus.FinalConnect, Timeout));
                Assert.True(phone.Device.Session.IsNeedReconnect);
            }
        }

        /// <summary>
        /// The phone's packages as its package manager lists them (an app under /system is a system
        /// app); an APK added by name installs, a removed app is uninstalled when the list is saved.
        /// </summary>
        [Fact]
        public void AppsAreListedInstalledAndUninstalled()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Adb.State(s => s["packages"]["com.android.settings"] = new JsonObject { ["versionCode"] = 28, ["versionName"] = "9", ["path"] = "/system/app/Settings/Settings.apk" }, true);
                Assert.True(phone.WaitConnected());
                IAppItemList apps = phone.Device.AppManager.Applications;
                Assert.True(apps.Load(null, null).WaitDone(Timeout));
                Assert.Equal(2, apps.Count);
                Assert.True(apps.Find("com.android.settings").IsSystem);
                Assert.Equal("1.2", apps.Find(DaemonConfig.Current.PackageName).Version);

                string apk = fixture.MakeApk("com.example.notes", 3, "1.3", 10000);
                Assert.True(apps.Add("notes.apk").Put(new LocalFile(apk), AppInstallMedia.Auto, AppInstallOptions.Default, null, null).WaitDone(Timeout));
                Assert.True(apps.Load(null, null).WaitDone(Timeout));
                IDeviceAppItem notes = apps.Find("com.example.notes");
                Assert.False(notes.IsSystem);
                Assert.Equal(3, notes.VersionCode);
                Assert.Equal("1.3", notes.Version);
                Assert.Equal("/data/app/com.example.notes/base.apk", notes.Path);
                Assert.Equal(new FileInfo(apk).Length, notes.Size);

                Assert.True(apps.Remove(notes));
                Assert.True(apps.Save(null, null).WaitDone(Timeout));
                Assert.Null(apps.Find("com.example.notes"));
                Assert.Null(phone.Adb.State(s => s["packages"]["com.example.notes"]));
            }
        }

        /// <summary>
        /// A place in memory the program writes a file to.
        /// </summary>
        private class Consumer : IFileConsumer
        {
            public MemoryStream Data { get; private set; }

            public Stream OpenWrite()
            {
                return Data = new MemoryStream();
            }
        }
    }
}
