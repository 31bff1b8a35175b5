using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Tests
{
    public class ManifestDBTests
    {
        static MBFileRecord File(TestDb db, string domain, string path, string content)
        {
            System.IO.File.WriteAllText(db.Path("content"), content);
            return MBFileRecord.CreateFile(new MutableFileInfo(db.Path("content")), BackupService.GetBackupFileId(domain, path), domain, path, true);
        }

        [Fact]
        public void RecordsAreAddedReplacedSearchedAndDeleted()
        {
            using (TestDb db = new TestDb())
            {
                MBFileRecord notes = File(db, "HomeDomain", "Library/Notes/notes.sqlite", "notes");
                notes.ProtectionClass = MbdbProtectionClass.AfterFirstUnlock;
                using (BackupManifestDB manifest = new BackupManifestDB(db.Path("Manifest.db")))
                {
                    Assert.True(manifest.AddNode(notes));
                    Assert.True(manifest.AddNode("AppDomain-com.example.app", "Documents", MbdbProtectionClass.Normal, 0x41ED));
                    Assert.True(manifest.AddNode(File(db, "AppDomain-com.example.app", "Documents/report.pdf", "pdf")));
                    notes.FileLength = 99;
                    Assert.True(manifest.AddNode(notes));
                }

                using (BackupManifestDB manifest = new BackupManifestDB(db.Path("Manifest.db")))
                {
                    MBFileRecord read = manifest.GetItem(notes.Key);
                    Assert.Equal(new object[] { "HomeDomain", "Library/Notes/notes.sqlite", MbdbFileType.File, 99L, notes.DataHash, MbdbProtectionClass.AccessAfterFirstUserAuth },
                        new object[] { read.Domain, read.Path, read.FileType, read.FileLength, read.DataHash, read.ProtectionClass });
                    Assert.Equal(new[] { "Documents/report.pdf" }, manifest.SearchItems(new BackupSearchRole("AppDomain-", BackupPathMatchType.StartFuzzy, "pdf")).Select(r => r.Path));
                    Assert.Equal(new[] { "Documents" }, manifest.SearchItems(new BackupSearchRole("AppDomain-com.example.app", MbdbFileType.Folder, null)).Select(r => r.Path));
                    BackupSearchRole notesFolder = new BackupSearchRole("HomeDomain", MbdbFileType.All, "Library/Notes/");
                    notesFolder.PathMatchType = BackupPathMatchType.StartFuzzy;
                    Assert.Equal(new[] { notes.Key }, manifest.SearchItems(notesFolder).Select(r => r.Key));
                    Assert.Equal(new[] { "Documents/report.pdf" }, manifest.SelectAppDocSqlItems().Select(r => r.Path));

                    Assert.True(manifest.DeleteNode(notes.Key));
                    Assert.Null(manifest.GetItem(notes.Key));
                    Assert.Equal(2, manifest.Files.Count);
                }
            }
        }

        [Fact]
        public void AnMbdbManifestIsRebuiltAndReadBack()
        {
            using (TestDb db = new TestDb())
            {
                MBFileRecord notes = File(db, "HomeDomain", "Library/Notes/notes.sqlite", "notes");
                MBFileRecord folder = MBFileRecord.CreateDir(null, null, "HomeDomain", "Library/Notes");
                MutableFileInfo mbdb = new MutableFileInfo(db.Path("Manifest.mbdb"));
                IAsyncTask rebuild = MbdbFileRebuildTask.GetRebuildTask(mbdb, new[] { notes, folder }, true);
                rebuild.Start();
                Assert.True(rebuild.WaitDone() && rebuild.IsSuccessCompleted);

                var files = new MbdbFileParser(mbdb).Files;
                MBFileRecord read = files[notes.Key];
                Assert.Equal(new object[] { "Library/Notes/notes.sqlite", MbdbFileType.File, 5L, notes.DataHash, notes.TimeModified.ToString() },
                    new object[] { read.Path, read.FileType, read.FileLength, read.DataHash, read.TimeModified.ToString() });
                Assert.Equal(MbdbFileType.Folder, files[BackupService.GetBackupFileId("HomeDomain", "Library/Notes")].FileType);
            }
        }
    }
}
