using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ZALRELIN.Device.iCloudBackupAndSync;
using ZALRELIN.Device.iCloudBackupAndSync.iCloudSync;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// Signing in to iCloud's web services (with two-step verification) and loading the
    /// account's contacts, calendar, reminders, notes and photos, on the stand-in services.
    /// </summary>
    [Collection("Connection")]
    public class ICloudWebTests
    {
        private readonly ConnectionFixture server;

        public ICloudWebTests(ConnectionFixture server)
        {
            this.server = server;
        }

        private static iCloudSyncClient SignIn(ICloudAccount account)
        {
            iCloudSyncClient client = new iCloudSyncClient(account.AppleId, account.Password);
            AsyncTask login = client.Login();
            Assert.True(ICloudAccount.Run(login), login.ErrorText);
            return client;
        }

        private static T Result<T>(IAsyncTask task)
        {
            Assert.True(ICloudAccount.Run(task), task.ErrorText);
            return (T)((AsyncTask)task).Result;
        }

        [Fact]
        public void SignsInWithTwoStepCodeThenLoadsContacts()
        {
            JObject settings = JObject.Parse("{code:'246810', trustedDevices:[{deviceId:'d1', deviceName:'Anna iPhone', modelName:'iPhone 15', deviceType:'iPhone'}]}");
            using (ICloudAccount account = new ICloudAccount(server, settings))
            using (iCloudSyncClient client = SignIn(account))
            {
                account.Write("contacts/anna.json", JObject.Parse(@"{firstName:'Anna', lastName:'Berg', companyName:'Berg AB', jobTitle:'CEO',
                    phones:[{label:'mobile', field:'+46 70 123 45 67'}], emailAddresses:[{label:'home', field:'anna@example.com'}],
                    streetAddresses:[{label:'home', field:{street:'Storgatan 1', city:'Lund', postalCode:'22350', country:'Sweden'}}],
                    ims:[{label:'work', field:{IMService:'Skype', userName:'anna.b'}}]}"));
                ContactManager contacts = account.Device.ContactManager;
                Assert.True(client.Requires2sa);
                IAsyncTask early = client.LoadContacts(contacts);
                Assert.False(ICloudAccount.Run(early));
                Assert.Contains("verification", early.ErrorText);

                IVerificationDeviceList devices = Result<IVerificationDeviceList>(client.GetTrustedDevices(null));
                Assert.Equal("Anna iPhone", devices[0].DeviceName);
                Assert.True(ICloudAccount.Run(client.SendVerificationCode(devices[0], null)));
                IAsyncTask wrong = client.ValidateVerificationCode("135790", null);
                Assert.False(ICloudAccount.Run(wrong));
                Assert.Equal("Incorrect verification code.", wrong.ErrorText);
                Assert.True(ICloudAccount.Run(client.ValidateVerificationCode("246810", null)));
                Assert.NotEmpty(iCloudSyncRequestTask.TrustToken);

                Assert.True(ICloudAccount.Run(client.LoadContacts(contacts)));
                Contact anna = (Contact)contacts.Contacts.Single();
                Assert.Equal("Anna Berg", anna.FullName);
                Assert.Equal("anna", anna.ExternalUUID);
                Assert.Equal(("mobile", "+46 70 123 45 67"), (anna.PhoneNumbers[0].Name, anna.PhoneNumbers[0].Value));
                Assert.Equal("anna@example.com", anna.Emails[0].Value);
                Assert.Equal(("Lund", "22350"), (anna.Addresses[0].City, anna.Addresses[0].PostalCode));
                Assert.Equal(("Berg AB", "CEO"), (anna.Organizations[0].Company, anna.Organizations[0].Title));
                Assert.Equal(("anna.b", "Skype"), (anna.IMAddresses[0].Value, anna.IMAddresses[0].ServiceProvider));
                Assert.Equal(SyncState.Synced, contacts.Contacts.SyncState);
            }
        }

        [Fact]
        public void CodeBySmsVerifiesAndItsTrustTokenSparesTheNextCode()
        {
            using (ICloudAccount account = new ICloudAccount(server, JObject.Parse("{code:'112233', phoneNumber:'+46701234567'}")))
            using (iCloudSyncClient client = SignIn(account))
            {
                Assert.True(client.Requires2sa);
                Assert.False(ICloudAccount.Run(client.ValidateVerificationCode("112233", null)));
                Assert.True(ICloudAccount.Run(client.SendVerificationCodeBySms(null)));
                Assert.True(ICloudAccount.Run(client.ResendVerificationCode(null)));
                Assert.True(ICloudAccount.Run(client.ValidateVerificationCode("112233", null)));

                JObject renewed = Result<JObject>(client.RefreshToken());
                Assert.False((bool)renewed["hsaChallengeRequired"]);
                Assert.True(ICloudAccount.Run(client.LoadContacts(account.Device.ContactManager)));
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = new iCloudSyncClient(account.AppleId, "wrong"))
            {
                AsyncTask login = client.Login();
                Assert.False(ICloudAccount.Run(login));
                Assert.Equal("Your Apple ID or password was incorrect.", login.ErrorText);
                Assert.False(client.IsLogin);
                IAsyncTask load = client.LoadContacts(account.Device.ContactManager);
                Assert.False(load.IsSuccessCompleted);
                Assert.Equal("Account not login", load.ErrorText);
            }
        }

        [Fact]
        public void ExpiredSessionEndsTheSignIn()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                Assert.True(ICloudAccount.Run(new LogoutSyncTask()));
                IAsyncTask load = client.LoadContacts(account.Device.ContactManager);
                Assert.False(ICloudAccount.Run(load));
                Assert.Equal(401, load.ErrorCode);
                Assert.False(client.IsLogin);
            }
        }

        [Fact]
        public void LoadsCalendarEventsOfTwoYearsEachSide()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                DateTime start = DateTime.Today.AddDays(5).AddHours(9.5);
                account.Write("calendar/meeting.json", new
                {
                    guid = "ev1", pGuid = "work", calendarTitle = "Work", title = "Review", location = "Room 4",
                    startDate = start.ToString("s"), endDate = start.AddHours(1).ToString("s"),
                    alarms = new[] { new { before = true, weeks = 0, days = 1, hours = 2, minutes = 0 } },
                    invitees = new[] { new { isMe = true, isOrganizer = false, inviteeStatus = "ACCEPTED" } },
                });
                DateTime weekly = DateTime.Today.AddDays(-400).AddHours(8);
                account.Write("calendar/gym.json", new
                {
                    guid = "ev2", pGuid = "home", calendarTitle = "Home", title = "Gym", startDate = weekly.ToString("s"),
                    endDate = weekly.AddHours(1).ToString("s"), recurrence = new { freq = "weekly", interval = 2 },
                });
                DateTime old = DateTime.Today.AddMonths(-30);
                account.Write("calendar/old.json", new { guid = "ev3", pGuid = "home", calendarTitle = "Home", title = "Old", startDate = old.ToString("s"), endDate = old.AddHours(1).ToString("s") });

                CalendarManager calendars = account.Device.CalendarManager;
                Assert.True(ICloudAccount.Run(client.LoadCalendarEvents(calendars)));
                Assert.Equal(new[] { "Gym", "Review" }, calendars.Events.Select(e => e.Title).OrderBy(t => t));
                CalendarEvent review = calendars.Events.FindByGuid("ev1");
                Assert.Equal((start, start.AddHours(1), "Room 4"), (review.StartTime, review.EndTime, review.Place));
                Assert.Equal(("Work", 1560), (review.CalendarName, review.Reminders.Single()));
                Assert.Equal(CalendarEventInviteStatus.Accepted, review.InviteStatus);
                CalendarEvent gym = calendars.Events.FindByGuid("ev2");
                Assert.Equal((CalendarEventRepeatType.Weekly, 2, weekly), (gym.Repeat, gym.Interval, gym.StartTime));
                Assert.Contains(gym, calendars.Calendars.FindByGuid("home").Events);
                Assert.True(calendars.DBSize > 0);
            }
        }

        private static void WriteReminders(ICloudAccount account)
        {
            account.Write("reminders/milk.json", new
            {
                guid = "r1", title = "Buy milk", description = "Two litres", list = "Groceries", priority = 1, flagged = true,
                dueDate = "2026-05-01T18:00:00", createdDate = "2026-04-01T10:00:00", lastModifiedDate = "2026-04-02T10:00:00",
                recurrence = new { freq = "weekly", interval = 1, byDay = new[] { 1, 3 } },
            });
            account.Write("reminders/rent.json", new { guid = "r2", title = "Pay rent", list = "Home", dueDate = "2026-05-28", createdDate = "2026-04-01T10:00:00", lastModifiedDate = "2026-04-01T10:00:00" });
            account.Write("reminders/call.json", new { guid = "r3", title = "Call mom", list = "Home", createdDate = "2026-03-01T10:00:00", lastModifiedDate = "2026-03-05T10:00:00", completedDate = "2026-03-05T10:00:00" });
        }

        [Fact]
        public void LoadsRemindersWithTheirListsAndCompletedOnes()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                WriteReminders(account);
                ReminderList reminders = account.Device.ReminderManager.Reminders;
                Assert.True(ICloudAccount.Run(client.LoadReminders(reminders)));
                Reminder milk = reminders.FindByUid("r1");
                Assert.Equal(("Buy milk", "Groceries", new DateTime(2026, 5, 1, 18, 0, 0)), (milk.Title, milk.List, milk.DueTime));
                Assert.Equal(ReminderRepeatType.Weekly, milk.Repeat);
                Assert.Equal(new[] { 1, 3 }, milk.RepeatDays);
                Assert.Equal(new DateTime(2026, 5, 28), reminders.FindByUid("r2").DueTime);
                Reminder call = reminders.FindByUid("r3");
                Assert.Equal(("Home", new DateTime(2026, 3, 5, 10, 0, 0, DateTimeKind.Utc)), (call.List, call.CompletionTime));
                Assert.True(account.Device.ReminderManager.DBSize > 0);
            }
        }

        [Fact]
        public void MigratedAccountReadsRemindersFromTheDatabaseService()
        {
            using (ICloudAccount account = new ICloudAccount(server, JObject.Parse("{tantorMigrated:true}")))
            using (iCloudSyncClient client = SignIn(account))
            {
                WriteReminders(account);
                ReminderList reminders = account.Device.ReminderManager.Reminders;
                Assert.True(ICloudAccount.Run(client.LoadReminders(reminders)));
                Assert.Equal(new[] { "Buy milk", "Call mom", "Pay rent" }, reminders.Select(r => r.Title).OrderBy(t => t));
                Reminder milk = reminders.FindByUid("r1");
                Assert.Equal(("Two litres", true, ReminderPriorityLevel.High), (milk.Description, milk.IsFlagged, milk.Priority));
                Assert.Equal(new DateTime(2026, 5, 1, 18, 0, 0), milk.DueTime);
                Assert.Equal(new DateTime(2026, 3, 5, 10, 0, 0), reminders.FindByUid("r3").CompletionTime);
            }
        }

        [Fact]
        public void LoadsNotesAndDownloadsTheirAttachments()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                account.Write("notes/trip.json", new { noteId = "n1", folder = "Travel", subject = "Trip", content = "Pack the passport", dateModified = "2026-01-02T03:04:05", attachments = new[] { "map.png" } });
                account.Write("notes/attachments/map.png", new byte[] { 137, 80, 78, 71, 1, 2, 3 });
                NoteFolderList folders = account.Device.NoteFolders;
                Assert.True(ICloudAccount.Run(client.LoadNotes(folders)));
                NoteItem note = folders.Single().Items.Single();
                Assert.Equal(("Travel", "Trip", "Pack the passport"), (note.Owner.Title, note.Title, note.Content));
                Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), note.ModifiedTime);
                string path = note.Attachments.Single().LocalPath;
                Assert.Equal(Path.Combine(account.WebSyncFolder, "Notes", "map.png"), path);
                Assert.Equal(new byte[] { 137, 80, 78, 71, 1, 2, 3 }, File.ReadAllBytes(path));
            }
        }

        [Fact]
        public void OldNotesServiceIsUsedWhenTheAccountListsIt()
        {
            using (ICloudAccount account = new ICloudAccount(server, JObject.Parse("{appsOrder:['notes','contacts']}")))
            using (iCloudSyncClient client = SignIn(account))
            {
                account.Write("notes/trip.json", new { noteId = "n1", folder = "Travel", subject = "Trip", content = "Pack", dateModified = "2026-01-02T03:04:05", attachments = new[] { "missing.png" } });
                NoteFolderList folders = account.Device.NoteFolders;
                Assert.True(ICloudAccount.Run(client.LoadNotes(folders)));
                NoteItem note = folders.Single().Items.Single();
                Assert.Equal(("Trip", "Pack"), (note.Title, note.Content));
                Assert.Empty(note.Attachments);
            }
        }

        [Fact]
        public void NoteWhoseAttachmentFailsToDownloadFailsTheLoad()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                account.Write("notes/trip.json", new { noteId = "n1", folder = "Travel", subject = "Trip", content = "Pack", dateModified = "2026-01-02T03:04:05", attachments = new[] { "missing.png" } });
                IAsyncTask load = client.LoadNotes(account.Device.NoteFolders);
                Assert.False(ICloudAccount.Run(load));
                Assert.Equal("Download error.", load.ErrorText);
                Assert.Null(account.Device.NoteFolders.Single().Items.Single().Attachments.Single().LocalPath);
            }
        }

        [Fact]
        public void LoadsAndDownloadsPhotosOnceEach()
        {
            using (ICloudAccount account = new ICloudAccount(server))
            using (iCloudSyncClient client = SignIn(account))
            {
                for (int i = 1; i <= 12; i++)
                    File.SetLastWriteTimeUtc(account.Write(string.Format("photos/IMG_{0:D4}.JPG", i), new byte[] { 0xff, 0xd8, (byte)i }), new DateTime(2025, 1, i, 0, 0, 0, DateTimeKind.Utc));
                PhotoManager photos = account.Device.PhotoManager;
                Assert.True(ICloudAccount.Run(client.LoadPhotos(photos)));
                Photo last = (Photo)photos.Folders.CameraFolder.Items[11];
                Assert.Equal(("IMG_0012.JPG", "IMG_0012.JPG", 3L), (last.FileName, last.UID, last.Size));
                Assert.Equal(new DateTime(2025, 1, 12, 0, 0, 0, DateTimeKind.Utc), last.AddedTime.ToUniversalTime());
                Assert.Equal((false, StoreMedium.File), (last.IsSyncData, last.StoreMedium));
                Assert.Equal(new byte[] { 0xff, 0xd8, 12 }, File.ReadAllBytes(last.Path));
                Assert.Equal(12, client.SyncPhotoDownloadCount(photos));

                Assert.True(ICloudAccount.Run(client.LoadPhotos(photos)));
                Assert.Equal(12, photos.Folders.CameraFolder.Items.Count);
                Assert.Equal(12, Directory.GetFiles(Path.Combine(account.WebSyncFolder, "Photos"), "*.JPG").Length);
                Assert.Equal(12, client.SyncPhotoDownloadCount(photos));
            }
        }
    }
}
