using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Device.Transfer;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// Transfers between the phones DeviceManager opens: two stand-in Android phones, and a
    /// stand-in iPhone to an Android phone.
    /// </summary>
    [Collection("Phone")]
    public class PhoneTransferTests
    {
        private const int Timeout = 30000;

        private readonly AdbFixture fixture;

        public PhoneTransferTests(AdbFixture fixture)
        {
            this.fixture = fixture;
        }

        private static XElement Record(params object[] fields)
        {
            return new XElement("item", fields);
        }

        /// <summary>
        /// A file of size bytes on the phone's card, counting up from first.
        /// </summary>
        private static void Put(AndroidPhone phone, string path, int size, int first = 0)
        {
            string file = phone.Local(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Enumerable.Range(first, size).Select(i => (byte)i).ToArray());
        }

        /// <summary>
        /// The iPhone plugged in, as DeviceManager opens it.
        /// </summary>
        internal static IOSDevice Plug(TestIPhone phone)
        {
            BlockingCollection<IMobileDevice> arrived = new BlockingCollection<IMobileDevice>();
            DeviceListChangedEventHandler inserted = d => { if (d is IOSDevice) arrived.Add(d); };
            DeviceManager.DeviceInserted += inserted;
            try
            {
                DeviceListener.Attach(phone.Phone);
                IMobileDevice device;
                Assert.True(arrived.TryTake(out device, 15000));
                Assert.True(SpinWait.SpinUntil(() => device.Connection.Status == DeviceConnectionStatus.FinalConnect, 15000));
                return (IOSDevice)device;
            }
            finally
            {
                DeviceManager.DeviceInserted -= inserted;
            }
        }

        [Fact]
        public void ContentIsCountedThenMovedFromOnePhoneToAnother()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                source.Seed("contact", Record(new XElement("givenname", "Ann"), new XElement("familyname", "Lee"),
                    new XElement("numbers", new XElement("id", 8), new XElement("name", "mobile"), new XElement("value", "111"))));
                source.Seed("thread", Record(new XElement("address", "555"), new XElement("date", 1000)));
                source.Seed("sms", Record(new XElement("threadid", 1), new XElement("address", "555"), new XElement("body", "hi"), new XElement("type", 1), new XElement("date", 1000)));
                source.Seed("calllog", Record(new XElement("number", "555"), new XElement("time", 1000), new XElement("duration", 30), new XElement("type", "IncomingCall")));
                source.Seed("calendar", Record(new XElement("calendarname", "Home")));
                source.Seed("event", Record(new XElement("calendarid", 1), new XElement("title", "Dentist"), new XElement("dtstart", 1000), new XElement("dtend", 2000)));
                dest.Seed("calendar", Record(new XElement("calendarname", "Mine")));
                source.Seed("bookmark", Record(new XElement("title", "News"), new XElement("url", "http://news.example"), new XElement("bookmark", 1)));
                Put(source, "/sdcard/DCIM/Camera/P1.jpg", 3000);
                Put(source, "/sdcard/Movies/Trips/V1.mp4", 2000);
                Put(source, "/sdcard/Music/S1.mp3", 1000);
                Put(source, "/sdcard/ring.ogg", 4);
                source.Seed("soundsetting", Record(new XElement("callringtone", "/sdcard/ring.ogg")));
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device,
                    TransferContentType.Contacts | TransferContentType.Messages | TransferContentType.CallLogs | TransferContentType.Calendar
                    | TransferContentType.BrowserMark | TransferContentType.Photos | TransferContentType.Videos | TransferContentType.Music
                    | TransferContentType.Ringtones, TransferOptions.None, null, null);

                Assert.True(transfer.LoadContent(ExpectTaskState.Running, SyncLoadKind.Normal, TransferLoadContentMode.Count, MobileResLoadWay.AccurateEnum, null, null).WaitDone(Timeout));
                Assert.Equal(9, transfer.TotalContentCount);
                Assert.Equal(6004, transfer.TotalContentSize);

                transfer.Start();
                Assert.True(transfer.WaitDone(Timeout), transfer.ErrorText);
                Assert.Equal(9, transfer.TotalSucceededCount);
                Assert.Equal("Ann", (string)dest.Records("contact").Single().Element("givenname"));
                Assert.Equal("111", (string)dest.Records("contact").Single().Element("numbers").Element("value"));
                Assert.Equal((string)dest.Records("thread").Single().Element("id"), (string)dest.Records("sms").Single().Element("threadid"));
                Assert.Equal("hi", (string)dest.Records("sms").Single().Element("body"));
                Assert.Equal("555", (string)dest.Records("calllog").Single().Element("number"));
                Assert.Equal("1", (string)dest.Records("event").Single().Element("calendarid"));
                XElement bookmark = XElement.Load(dest.Local("/sdcard/itransfer/Bookmark.xml")).Elements("node").Single();
                Assert.Equal("http://news.example", (string)bookmark.Element("url"));
                foreach (string file in new[] { "/sdcard/DCIM/Camera/P1.jpg", "/sdcard/Movies/Trips/V1.mp4", "/sdcard/Music/S1.mp3" })
                    Assert.Equal(File.ReadAllBytes(source.Local(file)), File.ReadAllBytes(dest.Local(file)));
                // The call ringtone is cached as ring.ogg.m4r and lands in the destination's ringtone folder.
                Assert.Equal(File.ReadAllBytes(source.Local("/sdcard/ring.ogg")), File.ReadAllBytes(dest.Local("/sdcard/itransfer/Ringtones/ring.ogg.m4r")));
            }
        }

        private static XElement Person(string given, string family, string number, params XElement[] emails)
        {
            return Record(new XElement("name", given + " " + family), new XElement("givenname", given), new XElement("familyname", family),
                new XElement("numbers", new XElement("id", 1), new XElement("name", "mobile"), new XElement("value", number)), emails);
        }

        private static string[] Names(AndroidPhone phone, string kind, string field)
        {
            return phone.Records(kind).Select(r => (string)r.Element(field)).OrderBy(n => n).ToArray();
        }

        private static string[] Files(AndroidPhone phone, string folder)
        {
            return Directory.GetFiles(phone.Local(folder)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Both phones hold Ann, Cy (the source's with an e-mail), a message, a call, an event and
        /// files of the same name with other bytes (CLASH.mp4 of another size); each holds one of
        /// its own of each. Merge merges the contacts; SkipDuplicate, twice, moves only what the
        /// destination lacks; ClearDest replaces the destination's records with the source's.
        /// </summary>
        [Fact]
        public void TheOptionsSayWhatBecomesOfWhatTheDestinationHolds()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                foreach (AndroidPhone phone in new[] { source, dest })
                {
                    string own = phone == source ? "Src" : "Dst";
                    int first = phone == source ? 0 : 7;
                    phone.Seed("contact", Person("Ann", "Lee", "555-0100"), Person("Cy", "Moe", "555-0200", phone == source ? new[] { new XElement("emails",
                        new XElement("id", 2), new XElement("name", "home"), new XElement("value", "cy@moe.example")) } : new XElement[0]), Person(own, "Own", own));
                    phone.Seed("thread", Record(new XElement("address", "555-0100"), new XElement("date", 1000)), Record(new XElement("address", own), new XElement("date", 1000)));
                    phone.Seed("sms", Record(new XElement("threadid", 1), new XElement("address", "555-0100"), new XElement("body", "Same text"), new XElement("type", 1), new XElement("date", 1000)),
                        Record(new XElement("threadid", 2), new XElement("address", own), new XElement("body", own), new XElement("type", 1), new XElement("date", 1000)));
                    phone.Seed("calllog", Record(new XElement("number", "555-0100"), new XElement("time", 1000), new XElement("duration", 30), new XElement("type", "IncomingCall")),
                        Record(new XElement("number", own), new XElement("time", 1000), new XElement("duration", 30), new XElement("type", "IncomingCall")));
                    phone.Seed("calendar", Record(new XElement("calendarname", "Home")));
                    phone.Seed("event", Record(new XElement("calendarid", 1), new XElement("title", "Dentist"), new XElement("dtstart", 1000), new XElement("dtend", 2000)),
                        Record(new XElement("calendarid", 1), new XElement("title", own), new XElement("dtstart", 1000), new XElement("dtend", 2000)));
                    Put(phone, "/sdcard/DCIM/Camera/SAME.jpg", 800, first);
                    Put(phone, "/sdcard/DCIM/Camera/SAMEV.mp4", 700, first);
                    Put(phone, "/sdcard/Music/SAME.mp3", 500, first);
                    Put(phone, "/sdcard/DCIM/Camera/CLASH.mp4", phone == source ? 750 : 650, first);
                    Put(phone, "/sdcard/DCIM/Camera/" + own + "P.jpg", 100, first);
                    Put(phone, "/sdcard/DCIM/Camera/" + own + "V.mp4", 100, first);
                    Put(phone, "/sdcard/Music/" + own + "S.mp3", 100, first);
                }
                string[] same = { "/sdcard/DCIM/Camera/SAME.jpg", "/sdcard/DCIM/Camera/SAMEV.mp4", "/sdcard/Music/SAME.mp3" };
                byte[][] destBytes = same.Select(f => File.ReadAllBytes(dest.Local(f))).ToArray();
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                Action<TransferContentType, TransferOptions> run = delegate(TransferContentType kinds, TransferOptions options)
                {
                    MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device, kinds, options, null, null);
                    transfer.Start();
                    Assert.True(transfer.WaitDone(Timeout), transfer.ErrorText);
                };

                run(TransferContentType.Contacts, TransferOptions.Merge);
                Assert.Equal(new[] { "Ann", "Cy", "Dst", "Src" }, Names(dest, "contact", "givenname"));
                Assert.Equal("cy@moe.example", (string)dest.Records("contact").Single(c => (string)c.Element("givenname") == "Cy").Element("emails").Element("value"));

                TransferContentType all = TransferContentType.Contacts | TransferContentType.Messages | TransferContentType.CallLogs | TransferContentType.Calendar
                    | TransferContentType.Photos | TransferContentType.Videos | TransferContentType.Music;
                run(all, TransferOptions.SkipDuplicate);
                run(all, TransferOptions.SkipDuplicate);
                Assert.Equal(new[] { "Ann", "Cy", "Dst", "Src" }, Names(dest, "contact", "givenname"));
                Assert.Equal(new[] { "Dst", "Same text", "Src" }, Names(dest, "sms", "body"));
                Assert.Equal(new[] { "555-0100", "Dst", "Src" }, Names(dest, "calllog", "number"));
                Assert.Equal(new[] { "Dentist", "Dst", "Src" }, Names(dest, "event", "title"));
                // A photo lands under its name and a suffix its id gives, the same in every run.
                Assert.Equal(new[] { "CLASH(1).mp4", "CLASH(2).mp4", "CLASH.mp4", "DstP.jpg", "DstV.mp4", "SAME.jpg", "SAMEV.mp4", "SAME_567045486.jpg", "SrcP_337174890.jpg", "SrcV.mp4" },
                    Files(dest, "/sdcard/DCIM/Camera"));
                Assert.Equal(new[] { "DstS.mp3", "SAME.mp3", "SrcS.mp3" }, Files(dest, "/sdcard/Music"));
                Assert.Equal(destBytes, same.Select(f => File.ReadAllBytes(dest.Local(f))).ToArray());
                Assert.Equal(650, new FileInfo(dest.Local("/sdcard/DCIM/Camera/CLASH.mp4")).Length);

                run(TransferContentType.Contacts | TransferContentType.Messages | TransferContentType.CallLogs | TransferContentType.Calendar, TransferOptions.ClearDest);
                Assert.Equal(Names(source, "contact", "givenname"), Names(dest, "contact", "givenname"));
                Assert.Equal(Names(source, "sms", "body"), Names(dest, "sms", "body"));
                Assert.Equal(Names(source, "calllog", "number"), Names(dest, "calllog", "number"));
                Assert.Equal(Names(source, "event", "title"), Names(dest, "event", "title"));
            }
        }

        /// <summary>
        /// An APK of size bytes installed on the phone; its length.
        /// </summary>
        private long Install(AndroidPhone phone, string package, int size)
        {
            string apk = fixture.MakeApk(package, 1, "1.0", size);
            Assert.True(new ADBInstallTask(phone.Adb.Serial, new LocalFile(apk), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.None, null, null).Start(true));
            return new FileInfo(apk).Length;
        }

        /// <summary>
        /// The source's user apps (the phone's app, which has no APK file here, notes and maps; not
        /// its system app) are counted; the destination has the app and maps, so only notes moves,
        /// and a second transfer moves none.
        /// </summary>
        [Fact]
        public void UserAppsTheDestinationLacksMoveFromOnePhoneToAnother()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                long notes = Install(source, "com.example.notes", 3000);
                long maps = Install(source, "com.example.maps", 1000);
                Install(dest, "com.example.maps", 1000);
                source.Adb.State(s => s["packages"]["com.android.settings"] = new JsonObject { ["versionCode"] = 28, ["versionName"] = "9", ["path"] = "/system/app/Settings/Settings.apk" }, true);
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device, TransferContentType.Apps, TransferOptions.None, null, null);

                Assert.True(transfer.LoadContent(ExpectTaskState.Running, SyncLoadKind.Normal, TransferLoadContentMode.Count, MobileResLoadWay.AccurateEnum, null, null).WaitDone(Timeout));
                Assert.Equal(3, transfer.TotalContentCount);
                Assert.Equal(notes + maps, transfer.TotalContentSize);

                transfer.Start();
                Assert.True(transfer.WaitDone(Timeout), transfer.ErrorText);
                Assert.Equal(File.ReadAllBytes(source.Local("/data/app/com.example.notes/base.apk")), File.ReadAllBytes(dest.Local("/data/app/com.example.notes/base.apk")));
                Assert.Equal(new[] { "com.example.maps", "com.example.notes", DaemonConfig.Current.PackageName },
                    dest.Adb.State(s => s["packages"].AsObject().Select(p => p.Key).OrderBy(k => k).ToArray()));

                // A second transfer between the same phones finds the installed apps and skips them.
                MobileDeviceTransferTask again = new MobileDeviceTransferTask(source.Device, dest.Device, TransferContentType.Apps, TransferOptions.None, null, null);
                again.Start();
                Assert.True(again.WaitDone(Timeout), again.ErrorText);
            }
        }

        [Fact]
        public void TheCountIsTakenFromTheRingtoneAndRecordingStatistics()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                Put(source, "/sdcard/Sounds/memo.m4a", 5);
                Put(source, "/sdcard/ring.ogg", 4);
                source.Seed("soundsetting", Record(new XElement("callringtone", "/sdcard/ring.ogg")));
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device,
                    TransferContentType.Ringtones | TransferContentType.Recordings, TransferOptions.None, null, null);

                Assert.True(transfer.LoadContent(ExpectTaskState.Running, SyncLoadKind.Normal, TransferLoadContentMode.Count, MobileResLoadWay.AccurateEnum, null, null).WaitDone(Timeout));
                Assert.Equal(9, transfer.TotalContentSize);
                Assert.Equal(new[] { 1, 1 }, new[] { ((IMobileStatistics)source.Device.RingtoneManager).StatItem.Count, ((IMobileStatistics)source.Device.RecordingManager).StatItem.Count });
            }
        }

        /// <summary>
        /// A parallel transfer of the photos alone (one group, run in series) in which an empty
        /// photo fails reports the failure.
        /// </summary>
        [Fact]
        public void AParallelTransferWithAFailedPhotoFails()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                Put(source, "/sdcard/DCIM/Camera/P1.jpg", 3);
                Put(source, "/sdcard/DCIM/Camera/P2.jpg", 0);
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device, TransferContentType.Photos, TransferOptions.ParallelTransfer, null, null);

                transfer.Start();
                Assert.False(transfer.WaitDone(Timeout));
                Assert.Equal(1, transfer.TotalSucceededCount);
            }
        }

        [Fact]
        public void AnAlarmMovesFromOnePhoneToAnother()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                source.Seed("alarm", Record(new XElement("title", "Wake"), new XElement("hour", 7), new XElement("minutes", 30)));
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device, TransferContentType.AlarmClock, TransferOptions.None, null, null);

                transfer.Start();
                Assert.True(transfer.WaitDone(Timeout), transfer.ErrorText);
                Assert.Equal(1, transfer.TotalSucceededCount);
                Assert.Equal("Wake", (string)dest.Records("alarm").Single().Element("title"));
            }
        }

        [Fact]
        public void AnIPhonesContactsBookmarksAndCameraRollMoveToAnAndroidPhone()
        {
            using (AndroidPhone dest = new AndroidPhone(fixture))
            using (TestIPhone phone = new TestIPhone())
            {
                File.WriteAllText(Path.Combine(phone.Phone, "Media", "DCIM", "100APPLE", "IMG_0002.MOV"), "mov");
                Assert.True(dest.WaitConnected());
                IOSDevice source = Plug(phone);
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source, dest.Device,
                    TransferContentType.Contacts | TransferContentType.BrowserMark | TransferContentType.Photos, TransferOptions.None, null, null);

                transfer.Start();
                Assert.True(transfer.WaitDone(Timeout), transfer.ErrorText);
                // The contacts and Safari's bookmarks come from the backup the transfer made.
                Assert.True(Directory.Exists(source.BackupFolder.FullName));
                Assert.Equal(new[] { "Ann", "Bob" }, dest.Records("contact").Select(c => (string)c.Element("givenname")));
                Assert.Equal("Family", (string)dest.Records("group").Single().Element("name"));
                XElement[] bookmarks = XElement.Load(dest.Local("/sdcard/itransfer/Bookmark.xml")).Elements("node").ToArray();
                Assert.Equal(new[] { "Favorites", "Example" }, bookmarks.Select(n => (string)n.Element("title")));
                Assert.Equal("https://example.com/", (string)bookmarks[1].Element("url"));
                Assert.Equal("heic", File.ReadAllText(dest.Local("/sdcard/DCIM/Camera/IMG_0001.HEIC")));
                Assert.Equal("mov", File.ReadAllText(dest.Local("/sdcard/DCIM/Camera/IMG_0002.MOV")));
            }
        }

        /// <summary>
        /// The photo needs 2 MB, the destination has 1 MB: the transfer, which loads all the content
        /// first (EstimateRemaining), reports InsufficientSpace before it moves anything, so the
        /// handler that stops it leaves the destination untouched.
        /// </summary>
        [Fact]
        public void TooLittleRoomOnTheDestinationIsReportedBeforeAnythingMoves()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture, true, 1 << 20))
            {
                source.Seed("contact", Record(new XElement("givenname", "Ann")));
                Put(source, "/sdcard/DCIM/Camera/P1.jpg", 2 << 20);
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device,
                    TransferContentType.Contacts | TransferContentType.Photos, TransferOptions.EstimateRemaining, null, null);
                bool insufficient = false;
                transfer.StepChanged += delegate(object sender, IAsyncTaskStepEventArgs e)
                {
                    if (e.Name == "InsufficientSpace")
                    {
                        insufficient = true;
                        transfer.Cancel();
                    }
                };

                transfer.Start();
                transfer.WaitDone(Timeout);

                Assert.True(insufficient);
                Assert.True(transfer.IsCancelled);
                Assert.Empty(dest.Records("contact"));
                Assert.False(Directory.Exists(dest.Local("/sdcard/DCIM")));
            }
        }

        /// <summary>
        /// The destination phone goes (adb lets it go) while the transfer runs: the transfer ends
        /// cancelled and has saved nothing on it.
        /// </summary>
        [Fact]
        public void LostConnectionCancelsTheTransfer()
        {
            using (AndroidPhone source = new AndroidPhone(fixture))
            using (AndroidPhone dest = new AndroidPhone(fixture))
            {
                source.Seed("contact", Record(new XElement("givenname", "Ann")));
                Assert.True(source.WaitConnected());
                Assert.True(dest.WaitConnected());
                SyncCompletedEventArgs completion = null;
                MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source.Device, dest.Device,
                    TransferContentType.Contacts, TransferOptions.None, delegate(object sender, SyncCompletedEventArgs e) { completion = e; }, null);
                transfer.StepChanged += delegate(object sender, IAsyncTaskStepEventArgs e)
                {
                    if (e.Name == "LoadingSource" && !transfer.IsCancelled)
                    {
                        Assert.True(AdbHelper.Execute(null, "disconnect " + dest.Adb.Serial, string.Empty, out string result));
                        Assert.True(SpinWait.SpinUntil(() => transfer.IsCancelled, 15000));
                    }
                };

                transfer.Start();
                transfer.WaitDone(Timeout);

                Assert.True(transfer.IsCancelled);
                Assert.True(completion.Cancelled);
                Assert.Empty(dest.Records("contact"));
            }
        }
    }

    /// <summary>
    /// Clearing the transfer cache deletes the iOS folders every iPhone test uses: these run alone,
    /// with the tests on the phone.
    /// </summary>
    [Collection("On the phone")]
    public class TransferCacheTests
    {
        private readonly AdbFixture fixture;

        public TransferCacheTests(AdbFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Once the cache is cleared, the iPhone forgets the backup it made and what was read from
        /// it: the next transfer backs it up again and moves its contacts again, and a full backup
        /// into another folder is made.
        /// </summary>
        [Fact]
        public void AfterTheCacheIsClearedAnIPhoneIsBackedUpAgain()
        {
            using (AndroidPhone dest = new AndroidPhone(fixture))
            using (TestIPhone phone = new TestIPhone())
            {
                Assert.True(dest.WaitConnected());
                IOSDevice source = PhoneTransferTests.Plug(phone);
                for (int i = 0; i < 2; i++)
                {
                    MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(source, dest.Device, TransferContentType.Contacts, TransferOptions.None, null, null);
                    transfer.Start();
                    Assert.True(transfer.WaitDone(30000), transfer.ErrorText);
                    Assert.Equal(2, transfer.TotalSucceededCount);
                    Assert.True(Directory.Exists(source.BackupFolder.FullName));
                    Assert.True(MobileDeviceTransferTask.ClearTransferCacheFiles(ExpectTaskState.Running, TransferClearCacheFilesOptions.Default, null, null).WaitDone(30000));
                    Assert.False(Directory.Exists(source.BackupFolder.FullName));
                    Assert.Empty(source.ContactManager.Contacts);
                }
                Assert.True(new FullBackupTask(source.BaseDevice, phone.Root.Path("again"), default(AppleBackupOptions), null, null).Start(true));
                Assert.True(File.Exists(phone.Root.Path(Path.Combine("again", "Manifest.db"))));
            }
        }
    }
}
