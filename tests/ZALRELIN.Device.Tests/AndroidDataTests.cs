using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// The Android device's other data, each from DeviceManager's AndroidDevice on the stand-in
    /// phone: calls, calendar, reminders, alarms, bookmarks, the media lists, the screenshot.
    /// </summary>
    [Collection("Phone")]
    public class AndroidDataTests
    {
        private const int Timeout = 20000;

        private readonly AdbFixture fixture;

        public AndroidDataTests(AdbFixture fixture)
        {
            this.fixture = fixture;
            // The phone's current tones are copied here as the ringtones load.
            BaseConfig.Instance.WorkingDirectory.values["FileCachePath"] = Path.Combine(fixture.Root, "FileCache");
        }

        private static XElement Record(params object[] fields)
        {
            return new XElement("item", fields);
        }

        [Fact]
        public void CallLogAndBlockedNumbersLoadSaveAndClear()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("calllog", Record(new XElement("number", "111"), new XElement("time", 1000), new XElement("duration", 5000), new XElement("type", "IncomingCall")),
                    Record(new XElement("number", "222"), new XElement("type", "IncomingMissed")));
                phone.Seed("blockednumber", Record(new XElement("originalnumber", "999"), new XElement("enumber", "999")), Record(new XElement("originalnumber", "777")));
                Assert.True(phone.WaitConnected());
                ICallManager calls = phone.Device.CallManager;

                Assert.True(calls.CallLog.Load(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "111", "222" }, calls.CallLog.Cast<ICallItem>().Select(c => c.Number));
                Assert.Equal(CallType.Incomming, calls.CallLog.Find(1).CallType);
                calls.CallLog.Add("333", DateTime.Now, TimeSpan.FromSeconds(3), CallType.Outgoing);
                ((IDataItem)calls.CallLog.Find(2)).Delete();
                Assert.True(calls.CallLog.Save(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "111", "333" }, phone.Records("calllog").Select(c => (string)c.Element("number")));

                Assert.True(calls.BlockedList.Load(null, null).WaitDone(Timeout));
                Assert.Equal("999", calls.BlockedList.Find(1).Number);
                ((IDataItem)calls.BlockedList.Find(2)).Delete();
                calls.BlockedList.Add("888", "888");
                Assert.True(calls.BlockedList.Save(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "999", "888" }, phone.Records("blockednumber").Select(c => (string)c.Element("originalnumber")));
                // Its copy in the transfer folder is written once the save has succeeded, from what
                // the list then holds.
                string copy = phone.Local("/sdcard/itransfer/BlockedNumbers.list");
                Assert.True(SpinWait.SpinUntil(() => File.Exists(copy) && File.ReadAllText(copy).Contains("888"), Timeout));
                BlockedCallContent content = phone.Device.FileManager.LoadPList<BlockedCallContent>("/sdcard/itransfer/BlockedNumbers.list");
                Assert.Equal(new[] { "1 999", "3 888" }, content.items.Select(i => i.id + " " + i.number));

                Assert.True(((IMobilePrepareSaveSync)calls).PrepareSave(PurposeOfPrepareSave.ClearingDestAll, null, null).WaitDone(Timeout));
                Assert.Empty(phone.Records("calllog"));
                Assert.Empty(calls.CallLog);
            }
        }

        [Fact]
        public void IncomingCallIsAnnouncedAndHungUp()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                Assert.True(phone.WaitConnected());
                ICallManager calls = phone.Device.CallManager;
                BlockingCollection<CallInEventArgs> events = new BlockingCollection<CallInEventArgs>();
                calls.CallInNotification += (s, e) => events.Add(e);
                phone.App.PushCallIn("555", "Ann");
                CallInEventArgs e1;
                Assert.True(events.TryTake(out e1, Timeout));
                Assert.Equal(CallAction.CallIn, e1.CallAction);
                Assert.Equal("555", e1.Number);
                Assert.Equal("Ann", e1.Name);
                Assert.True(calls.Hangup(null).WaitDone(Timeout));
                Assert.True(events.TryTake(out e1, Timeout));
                Assert.Equal(CallAction.Hangup, e1.CallAction);
                Assert.Equal("555", (string)phone.Records("calllog").Single().Element("number"));
            }
        }

        [Fact]
        public void CalendarRemindersAndAlarmsLoadAndSave()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("calendar", Record(new XElement("calendarname", "Work"), new XElement("accountname", "me"), new XElement("accounttype", "LOCAL")));
                phone.Seed("event", Record(new XElement("calendarid", 1), new XElement("title", "Meeting"), new XElement("dtstart", 1000), new XElement("dtend", 2000)));
                phone.Seed("alarm", Record(new XElement("title", "Wake"), new XElement("hour", 7), new XElement("minutes", 30)));
                Assert.True(phone.WaitConnected());
                CalendarManager calendar = phone.Device.CalendarManager;

                Assert.True(calendar.Load(null, null).WaitDone(Timeout));
                Assert.Equal("Work", calendar.Calendars.Find(1).Title);
                Assert.Equal("Meeting", calendar.Events.Find(1).Title);
                ICalendar home = calendar.Calendars.Add();
                home.Title = "Home";
                ICalendarEvent lunch = calendar.Events.Add();
                lunch.Title = "Lunch";
                lunch.CalendarId = home.Id;
                lunch.StartTime = new DateTime(2024, 1, 2, 12, 0, 0);
                lunch.EndTime = lunch.StartTime.AddHours(1);
                Assert.True(calendar.Save(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "Meeting", "Lunch" }, phone.Records("event").Select(e => (string)e.Element("title")));
                // The event of the new calendar goes with the id the phone gave the calendar.
                XElement stored = phone.Records("calendar")[1];
                Assert.Equal("Home", (string)stored.Element("calendarname"));
                Assert.Equal((string)stored.Element("id"), (string)phone.Records("event").Last().Element("calendarid"));

                IReminderList reminders = phone.Device.ReminderManager.Reminders;
                Assert.True(reminders.Load(null, null).WaitDone(Timeout));
                Assert.Empty(reminders);
                reminders.Add("Call Bob", new DateTime(2024, 1, 3, 9, 0, 0));
                Assert.True(reminders.Save(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "Work", "Home", "Reminders" }, phone.Records("calendar").Select(c => (string)c.Element("calendarname")));
                stored = phone.Records("event").Last();
                Assert.Equal("Call Bob", (string)stored.Element("title"));
                Assert.Equal((string)phone.Records("calendar").Last().Element("id"), (string)stored.Element("calendarid"));
                Assert.True(reminders.Load(null, null).WaitDone(Timeout));
                Assert.Equal("Call Bob", reminders.Cast<IReminder>().Single().Title);

                IAlarmClockList alarms = phone.Device.AlarmManager.Alarms;
                Assert.True(alarms.Load(null, null).WaitDone(Timeout));
                Assert.Equal("Wake", alarms.Find(1).Label);
                IAlarmClock nap = alarms.Add("Nap", 14, 0, AlarmRepeats.Default, false, true);
                Assert.Same(nap, alarms.Find(nap.Id));
                Assert.True(alarms.Save(null, null).WaitDone(Timeout));
                Assert.Equal(new[] { "Wake", "Nap" }, phone.Records("alarm").Select(a => (string)a.Element("title")));
            }
        }

        [Fact]
        public void AnAlarmLoadsWithItsSettingsAndARenameKeepsThem()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("alarm", Record(new XElement("title", "Wake"), new XElement("hour", 7), new XElement("minutes", 0), new XElement("repeat", 62),
                    new XElement("enabled", false), new XElement("vibrate", true), new XElement("snooze", false), new XElement("ringtone", "/sdcard/bell.ogg")));
                Assert.True(phone.WaitConnected());
                IAlarmClockList alarms = phone.Device.AlarmManager.Alarms;

                Assert.True(alarms.Load(null, null).WaitDone(Timeout));
                IAlarmClock wake = alarms.Find(1);
                Assert.Equal(AlarmRepeats.Weekdays, wake.Repeat);
                Assert.Equal(new[] { false, true, false }, new[] { wake.Enabled, wake.Vibrate, wake.Snooze });
                Assert.Equal("/sdcard/bell.ogg", wake.RingTone);
                wake.Label = "Get up";
                ((IDataItem)wake).SetModified();
                Assert.True(alarms.Save(null, null).WaitDone(Timeout));
                XElement stored = phone.Records("alarm").Single();
                Assert.Equal(new[] { "Get up", "62", "false", "true", "false", "/sdcard/bell.ogg" },
                    new[] { "title", "repeat", "enabled", "vibrate", "snooze", "ringtone" }.Select(f => (string)stored.Element(f)));
            }
        }

        [Fact]
        public void RingtonesAndSoundSettingsLoadAndSave()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                File.WriteAllText(phone.Local("/sdcard/ring.ogg"), "ring");
                phone.Seed("soundsetting", Record(new XElement("ringervol", 5), new XElement("callringtone", "/sdcard/ring.ogg")));
                Assert.True(phone.WaitConnected());
                IRingtoneManager ringtones = phone.Device.RingtoneManager;
                ISoundSetting sound = phone.Device.Settings.SoundSetting;
                // The sound settings loaded first still give the ringtones their tones.
                Assert.True(((IMobileReadSync)sound).Load(null, null).WaitDone(Timeout));

                Assert.True(ringtones.Load(null, null).WaitDone(Timeout));
                IRingtone call = ringtones.Ringtones.Cast<IRingtone>().Single();
                Assert.Equal(RingtoneType.CallRingtone, call.Type);
                Assert.Equal(Path.Combine(fixture.Root, "FileCache", "ring.ogg.m4r"), call.Path);
                Assert.Equal("ring", File.ReadAllText(call.Path));
                ringtones.Ringtones.Add("bell.mp3");
                Assert.True(ringtones.Save(null, null).WaitDone(Timeout));
                Assert.True(ringtones.Load(null, null).WaitDone(Timeout));
                // The cached tone stays out of the phone's list and comes again from the settings.
                Assert.Equal(new[] { "/sdcard/itransfer/Ringtones/bell.mp3", call.Path }, ringtones.Ringtones.Cast<IRingtone>().Select(r => r.Path));

                Assert.Equal(5, sound.RingerVolume);
                sound.RingerVolume = 7;
                Assert.True(sound.Save(null, null).WaitDone(Timeout));
                Assert.Equal("7", (string)phone.Records("soundsetting").Single().Element("ringervol"));
            }
        }

        [Fact]
        public void WallpapersRecordingsAndVoicemailsLoadAndSave()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                Directory.CreateDirectory(phone.Local("/sdcard/Sounds"));
                File.WriteAllText(phone.Local("/sdcard/Sounds/memo.m4a"), "memo");
                phone.Seed("media", Record(new XElement("path", "/sdcard/Music/song.mp3")));
                Assert.True(phone.WaitConnected());
                AndroidDevice device = phone.Device;

                IWallpaperSetting wallpapers = device.Settings.WallpapaperSetting;
                Assert.True(wallpapers.Load(null, null).WaitDone(Timeout));
                wallpapers.Items.Add("sea.jpg", WallpaperType.HomeScreen);
                Assert.True(wallpapers.Save(null, null).WaitDone(Timeout));
                Assert.Equal("/sdcard/Wallpapers/sea.jpg", (string)phone.Records("wallpapersetting").Single().Element("homescreenwallpaper"));
                Assert.True(wallpapers.Load(null, null).WaitDone(Timeout));
                Assert.Equal(WallpaperType.HomeScreen, wallpapers.Items.Cast<IWallpaper>().Single().Type);

                IRecordingManager recordings = device.RecordingManager;
                Assert.True(recordings.Load(null, null).WaitDone(Timeout));
                IRecordingMedia memo = recordings.Recordings.Cast<IRecordingMedia>().Single();
                Assert.Equal("/sdcard/Sounds/memo.m4a", memo.Path);
                memo.Title = "Memo one";
                Assert.True(recordings.Save(null, null).WaitDone(Timeout));
                Assert.True(recordings.Load(null, null).WaitDone(Timeout));
                Assert.Equal("Memo one", recordings.Recordings.Cast<IRecordingMedia>().Single().Title);

                IVoicemailList voicemails = device.VoicemailManager.Voicemails;
                Assert.True(voicemails.Load(null, null).WaitDone(Timeout));
                IVoicemail left = voicemails.Add("v1.amr", "555", DateTime.Now, 4, VoicemailState.Unreaded);
                string local = Path.Combine(fixture.Root, Guid.NewGuid().ToString("N") + ".amr");
                File.WriteAllText(local, "hello");
                Assert.True(left.Put(new LocalFile(local), null, null).WaitDone(Timeout));
                Assert.True(voicemails.Save(null, null).WaitDone(Timeout));
                Assert.Equal("hello", File.ReadAllText(phone.Local("/sdcard/itransfer/Voicemails/v1.amr")));
                XElement playlist = phone.Records("playlist").Single();
                Assert.Equal("Voicemails", (string)playlist.Element("name"));
                Assert.Equal(left.Id.ToString(), (string)playlist.Element("members").Element("audioid"));
                Assert.Equal(left.Id.ToString(), (string)phone.Records("media").Single(m => (string)m.Element("path") == left.Path).Element("id"));
                Assert.True(voicemails.Load(null, null).WaitDone(Timeout));
                Assert.Equal("555", voicemails.Cast<IVoicemail>().Single().Number);
                // A list read afresh gives a new voicemail an id of its own.
                VoicemailList reread = new VoicemailList((VoicemailManager)device.VoicemailManager);
                Assert.True(reread.Load(null, null).WaitDone(Timeout));
                Assert.NotEqual(left.Id, reread.Add("v2.amr", "556", DateTime.Now, 4, VoicemailState.Unreaded).Id);
            }
        }

        [Fact]
        public void BookmarksLoadFromTheAppAndSaveAsTheTransferFoldersList()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("bookmark", Record(new XElement("title", "News"), new XElement("url", "http://news.example")));
                Assert.True(phone.WaitConnected());
                IBookmarkList bookmarks = phone.Device.BrowserMarkManager.Bookmarks;

                Assert.True(bookmarks.Load(null, null).WaitDone(Timeout));
                Assert.Equal("http://news.example", bookmarks.Find(1).Url);
                bookmarks.Add("Mail", "http://mail.example", 0, BookmarkType.Google);
                Assert.True(bookmarks.Save(null, null).WaitDone(Timeout));
                XElement[] nodes = XElement.Load(phone.Local("/sdcard/itransfer/Bookmark.xml")).Elements("node").ToArray();
                Assert.Equal(new[] { "News", "Mail" }, nodes.Select(n => (string)n.Element("title")));
                Assert.Equal("http://mail.example", (string)nodes[1].Element("url"));
            }
        }

        [Fact]
        public void PagedLoadsKeepEveryPage()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("calllog", Enumerable.Range(0, 60).Select(i => Record(new XElement("number", i), new XElement("type", "IncomingCall"))).ToArray());
                phone.Seed("bookmark", Enumerable.Range(0, 55).Select(i => Record(new XElement("title", i), new XElement("url", "http://" + i))).ToArray());
                phone.Seed("blockednumber", Enumerable.Range(0, 55).Select(i => Record(new XElement("originalnumber", i))).ToArray());
                phone.Seed("alarm", Enumerable.Range(0, 55).Select(i => Record(new XElement("title", i))).ToArray());
                Assert.True(phone.WaitConnected());
                AndroidDevice device = phone.Device;

                Assert.True(device.CallManager.CallLog.Load(null, null).WaitDone(Timeout));
                Assert.Equal(60, device.CallManager.CallLog.Count);
                Assert.True(device.BrowserMarkManager.Bookmarks.Load(null, null).WaitDone(Timeout));
                Assert.Equal(55, device.BrowserMarkManager.Bookmarks.Count);
                Assert.True(device.CallManager.BlockedList.Load(null, null).WaitDone(Timeout));
                Assert.Equal(55, device.CallManager.BlockedList.Count);
                Assert.True(device.AlarmManager.Alarms.Load(null, null).WaitDone(Timeout));
                Assert.Equal(55, device.AlarmManager.Alarms.Count);
            }
        }

        [Fact]
        public void ABookmarkSaveLeavesOutTheDeletedAndGivesNewOnesTheirOwnIds()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("bookmark", Record(new XElement("title", "News"), new XElement("url", "http://news.example")));
                Assert.True(phone.WaitConnected());
                IBookmarkList bookmarks = phone.Device.BrowserMarkManager.Bookmarks;

                Assert.True(bookmarks.Load(null, null).WaitDone(Timeout));
                IBookmark mail = bookmarks.Add("Mail", "http://mail.example", 0, BookmarkType.Google);
                Assert.Same(mail, bookmarks.Find(mail.Id));
                ((IDataItem)bookmarks.Find(1)).Delete();
                Assert.True(bookmarks.Save(null, null).WaitDone(Timeout));
                XElement node = XElement.Load(phone.Local("/sdcard/itransfer/Bookmark.xml")).Elements("node").Single();
                Assert.Equal("Mail", (string)node.Element("title"));
            }
        }

        [Fact]
        public void ScreenshotIsTheFramebufferTurnedUpright()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                // A screen as screencap writes it: width, height, pixel format and color space, then the pixels.
                void Show(uint width, uint height, uint format, byte[] pixels)
                {
                    byte[] screen = new byte[16 + pixels.Length];
                    Buffer.BlockCopy(new uint[] { width, height, format, 0 }, 0, screen, 0, 16);
                    pixels.CopyTo(screen, 16);
                    File.WriteAllBytes(Path.Combine(phone.Adb.Root, "screen.raw"), screen);
                }
                int[] Shot(int width, int height)
                {
                    using (Bitmap shot = phone.Device.GetScreenshot())
                    {
                        Assert.Equal((width, height), (shot.Width, shot.Height));
                        return Enumerable.Range(0, width * height).Select(i => shot.GetPixel(i % width, i / width).ToArgb()).ToArray();
                    }
                }
                Assert.True(phone.WaitConnected());

                // 3 x 2 landscape, RGBA_8888: turned a quarter clockwise, the bottom row becomes the left column.
                Show(3, 2, 1, Enumerable.Range(0, 6).SelectMany(i => new byte[] { (byte)(0x10 * i), 0x20, 0x30, 0xFF }).ToArray());
                Assert.Equal(new[] { 3, 0, 4, 1, 5, 2 }.Select(i => unchecked((int)0xFF002030) | (0x10 * i) << 16), Shot(2, 3));
                // 2 x 3 portrait, RGB_565: as it is.
                Show(2, 3, 4, new ushort[] { 0xF800, 0x07E0, 0x001F, 0xFFFF, 0x0000, 0xF81F }.SelectMany(BitConverter.GetBytes).ToArray());
                Assert.Equal(new[] { 0xFFFF0000, 0xFF00FF00, 0xFF0000FF, 0xFFFFFFFF, 0xFF000000, 0xFFFF00FF }.Select(c => unchecked((int)c)), Shot(2, 3));
            }
        }

        [Fact]
        public void ClearingTheCallLogOverALostSessionKeepsItAndAHangupWithoutACallFails()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                phone.Seed("calllog", Record(new XElement("number", "111"), new XElement("type", "IncomingCall")));
                Assert.True(phone.WaitConnected());
                ICallManager calls = phone.Device.CallManager;
                Assert.False(calls.Hangup(null).WaitDone(Timeout));
                Assert.Single(phone.Records("calllog"));

                Assert.True(calls.CallLog.Load(null, null).WaitDone(Timeout));
                phone.App.Stop();
                Assert.False(((IMobilePrepareSaveSync)calls).PrepareSave(PurposeOfPrepareSave.ClearingDestAll, null, null).WaitDone(Timeout));
                Assert.Equal("111", calls.CallLog.Cast<ICallItem>().Single().Number);
                Assert.Equal(SyncState.Error, calls.CallLog.SyncState);
            }
        }

        [Fact]
        public void MediaGoneFromThePhoneIsLeftOutOfItsList()
        {
            using (AndroidPhone phone = new AndroidPhone(fixture))
            {
                Directory.CreateDirectory(phone.Local("/sdcard/Sounds"));
                File.WriteAllText(phone.Local("/sdcard/Sounds/memo.m4a"), "memo");
                File.WriteAllText(phone.Local("/sdcard/Sounds/empty.mp3"), string.Empty);
                phone.Seed("soundsetting", Record(new XElement("callringtone", "/sdcard/gone.ogg")));
                Assert.True(phone.WaitConnected());

                IRecordingManager recordings = phone.Device.RecordingManager;
                Assert.True(recordings.Load(null, null).WaitDone(Timeout));
                Assert.Equal("/sdcard/Sounds/memo.m4a", recordings.Recordings.Cast<IRecordingMedia>().Single().Path);
                Assert.True(recordings.Save(null, null).WaitDone(Timeout));
                File.Delete(phone.Local("/sdcard/Sounds/memo.m4a"));
                Assert.True(recordings.Load(null, null).WaitDone(Timeout));
                Assert.Empty(recordings.Recordings);

                IRingtoneManager ringtones = phone.Device.RingtoneManager;
                Assert.True(ringtones.Load(null, null).WaitDone(Timeout));
                Assert.Empty(ringtones.Ringtones);
                Assert.Equal("/sdcard/gone.ogg", phone.Device.Settings.SoundSetting.CallRingtone);
            }
        }
    }
}
