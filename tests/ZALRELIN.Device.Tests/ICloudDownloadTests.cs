using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// Counting and downloading chosen iCloud data through the native sync library (its stand-in),
    /// then reading what came down, and the backup's browser history, through the device's
    /// managers.
    /// </summary>
    [Collection("Connection")]
    public class ICloudDownloadTests
    {
        private readonly ConnectionFixture server;

        public ICloudDownloadTests(ConnectionFixture server)
        {
            this.server = server;
        }

        private static ICloudAccount NewAccount(ConnectionFixture server)
        {
            ICloudAccount account = new ICloudAccount(server);
            account.Write("photos/IMG_0001.JPG", new byte[] { 0xff, 0xd8, 1 });
            account.Write("photos/IMG_0002.MOV", new byte[] { 0, 0, 0, 0x18, 0x66, 0x74 });
            account.Write("notes/trip.json", "{\"noteId\":\"n1\",\"subject\":\"Trip\"}");
            account.Write("contacts/anna.json", "{\"firstName\":\"Anna\"}");
            return account;
        }

        [Fact]
        public void CountsAndDownloadsChosenDataAndReadsIt()
        {
            using (ICloudAccount account = NewAccount(server))
            {
                BackupFileInfo backup = account.Device.BackupDirectoryInfo;
                Assert.True(ICloudAccount.Run(new iCloudLoginTask(account.AppleId, account.Password, null, null, null)));
                Assert.Equal(account.AppleId, iCloudBackupAndSyncManager.LoginAccountId);

                Assert.True(ICloudAccount.Run(new GetiCloudDataInfoTask(backup, iCloudBackupContentTypes.None, null, null)));
                GetiCloudDataInfoTask info = new GetiCloudDataInfoTask(backup, iCloudBackupContentTypes.Photos | iCloudBackupContentTypes.Notes, null, null);
                List<(int, double)> sizes = new List<(int, double)>();
                info.StepProgressChanged += (sender, e) => sizes.Add((((DownloadProcessInfo)sender).Total, ((DownloadProcessInfo)sender).TotalSize));
                Assert.True(ICloudAccount.Run(info), info.ErrorText);
                Assert.Equal((2, 9d), sizes[0]);
                Assert.True(File.Exists(Path.Combine(backup.FilePath, DownloadRecord.FileName)));

                SelectedDataDownloadTask download = new SelectedDataDownloadTask(backup, iCloudBackupContentTypes.Notes | iCloudBackupContentTypes.Contacts | iCloudBackupContentTypes.CameraPhotos, null, null, null);
                List<IPhoto> photos = new List<IPhoto>();
                download.StepProgressChanged += (sender, e) => photos.AddRange(e.Value as List<IPhoto> ?? new List<IPhoto>());
                Assert.True(ICloudAccount.Run(download), download.ErrorText);
                Assert.True(backup.IsSyncLoaded);
                Assert.Equal(new[] { "IMG_0001.JPG", "IMG_0002.MOV" }, photos.Select(p => p.FileName));
                Assert.Equal(MediaType.Video, photos[1].MediaType);
                Assert.Equal(new byte[] { 0xff, 0xd8, 1 }, File.ReadAllBytes(photos[0].Path));
                Assert.StartsWith(account.DownloadFolder, photos[0].Path);
                new SelectedDataDownloadTask(backup, iCloudBackupContentTypes.Notes, null, null, null).Cancel();
                Assert.Equal((false, iCloudBackupDownloadState.None), (backup.IsSyncLoaded, backup.DownloadState));

                DocumentManager documents = account.Device.DocumentManager;
                Assert.True(ICloudAccount.Run(documents.Load(null, null)));
                Assert.Equal(SyncState.Synced, documents.SyncState);
                Assert.Null(documents.UpdatePhoto());
                Assert.Equal(new[] { "anna", "trip" }, documents.Documents.Select(d => d.Title).OrderBy(t => t));
                Document trip = documents.Documents.Cast<Document>().Single(d => d.Title == "trip");
                Assert.Equal(("json", "trip.json"), (trip.Extension, trip.FileName));
                Assert.Equal("{\"noteId\":\"n1\",\"subject\":\"Trip\"}", File.ReadAllText(trip.Path));
            }
        }

        [Fact]
        public void ReadsTheBackupsBrowserHistory()
        {
            using (ICloudAccount account = NewAccount(server))
            {
                DateTime visit = new DateTime(2025, 6, 7, 8, 9, 10);
                BrowserHistoryList written = new BrowserHistoryManager(account.Device).Histories;
                written.Add("Example", "https://example.com/", visit);
                Assert.True(ICloudAccount.Run(written.Save(null, null, null)));

                BrowserHistoryList histories = account.Device.BrowserHistoryManager.Histories;
                Assert.True(ICloudAccount.Run(histories.Load(null, null)));
                IBrowserHistory item = histories.Single();
                Assert.Equal(("Example", "https://example.com/"), (item.Title, item.Url));
                Assert.Equal(visit, item.VisitTime, TimeSpan.FromSeconds(1));
                Assert.Equal(SyncState.Loaded, histories.SyncState);
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedByTheSyncLibrary()
        {
            using (ICloudAccount account = NewAccount(server))
            {
                DateTime before = iCloudBackupAndSyncManager.LoginTime;
                iCloudLoginTask login = new iCloudLoginTask(account.AppleId, "wrong", null, null, null);
                Assert.False(ICloudAccount.Run(login));
                Assert.Equal(401, login.ErrorCode);
                Assert.Equal(before, iCloudBackupAndSyncManager.LoginTime);
            }
        }

        [Fact]
        public void StaleSignInIsRenewedAndAnUnknownChosenPhotoFailsTheDownload()
        {
            using (ICloudAccount account = NewAccount(server))
            {
                iCloudBackupAndSyncManager.LoginAccountId = account.AppleId;
                iCloudBackupAndSyncManager.LoginPassword = account.Password;
                iCloudBackupAndSyncManager.LoginTime = DateTime.Now.AddHours(-1);
                SelectedDataDownloadTask download = new SelectedDataDownloadTask(account.Device.BackupDirectoryInfo, iCloudBackupContentTypes.Photos | iCloudBackupContentTypes.Contacts,
                    new[] { "IMG_0002.MOV", "IMG_9999.JPG" }, null, null);
                Assert.False(ICloudAccount.Run(download));
                Assert.Equal(404, download.ErrorCode);
                Assert.True(iCloudBackupAndSyncManager.LoginTime > DateTime.Now.AddMinutes(-1));
                Assert.Equal(new[] { "IMG_0002.MOV" }, Directory.GetFiles(Path.Combine(account.SyncFolder, "WebSyncMedia", "Photos")).Select(Path.GetFileName));
            }
        }
    }
}
