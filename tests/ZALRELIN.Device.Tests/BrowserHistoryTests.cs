using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.Tests
{
    public class BrowserHistoryTests
    {
        static readonly DateTime Visit = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc).ToLocalTime();

        static void Save(BrowserHistoryList list)
        {
            IAsyncTask task = list.Save(null, null, null);
            Assert.True(task.WaitDone(10000));
            Assert.True(task.IsSuccessCompleted, task.ErrorText);
        }

        [Fact]
        public void WritesReadsAndClearsSafariHistory()
        {
            using (TestDb db = new TestDb())
            {
                iCloudBackupAndSyncDevice device = new iCloudBackupAndSyncDevice(new BackupFileInfo(db.Folder), new Version(12, 0));
                BrowserHistoryList list = new BrowserHistoryManager(device).Histories;
                IBrowserHistory example = list.Add("Example", "https://example.com/a", Visit);
                IBrowserHistory untitled = list.Add("", "https://example.org/", Visit.AddHours(1));
                Save(list);

                string path = device.BackupDirectoryInfo.BrowserHistoryDBFullPath_iOS5;
                using (BrowserHistoryDB history = new BrowserHistoryDB(path, device.Version, false))
                {
                    IList<BaseBrowserHistoryRecord> items = history.GetItems();
                    Assert.Equal(new[] { "Example", "https://example.org/" }, items.Select(i => i.title));
                    Assert.Equal("https://example.com/a", items[0].url);
                    Assert.Equal(Visit.ToEpoch2001(), items[0].visittime.ToEpoch2001(), 3);
                    Assert.Equal(1, items[0].visitcount);
                }

                example.Title = "Renamed";
                example.SetModified();
                untitled.Delete();
                Save(list);

                using (BrowserHistoryDB history = new BrowserHistoryDB(path, device.Version, true))
                {
                    Assert.Equal("Renamed", history.GetItems().Single().title);
                    Assert.True(history.ClearAll() > 0);
                    Assert.Equal(0, history.GetBrowserHistoryCount());
                }
            }
        }

        [Fact]
        public void BeforeIOS5HistoryIsAPropertyList()
        {
            using (TestDb db = new TestDb())
            {
                iCloudBackupAndSyncDevice device = new iCloudBackupAndSyncDevice(new BackupFileInfo(db.Folder), new Version(4, 3));
                BrowserHistoryList list = new BrowserHistoryManager(device).Histories;
                list.Add("Old", "http://example.net/", Visit);
                Save(list);

                using (IBrowserHistoryDB history = BrowserHistoryDBParseTask.GetBrowserHistoryDB(device.BackupDirectoryInfo.BrowserHistoryDBFullPath, device.Version, false))
                {
                    BaseBrowserHistoryRecord item = history.GetItems().Single();
                    Assert.IsType<BrowserHistoryPList>(history);
                    Assert.Equal("http://example.net/", item.url);
                    Assert.Equal(Visit.ToEpoch2001(), item.visittime.ToEpoch2001(), 1);
                }
            }
        }
    }
}
