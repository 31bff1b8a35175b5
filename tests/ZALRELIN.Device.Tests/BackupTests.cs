using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Tests
{
    public class BackupTests
    {
        static readonly string AddressBookId = BackupService.GetBackupFileId("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb");

        static string Stored(string backup, string id)
        {
            return Path.Combine(backup, id.Substring(0, 2), id);
        }

        [Fact]
        public void FullBackupTakesThePhonesFilesButNotItsCameraRoll()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                Assert.Equal(LockdownErrorCode.Success, device.Pair());
                string backup = phone.Root.Path("backup");
                List<string> steps = new List<string>();
                FullBackupTask task = new FullBackupTask(device, backup, default(AppleBackupOptions), null, null);
                task.StepChanged += (sender, e) => steps.Add(e.Name);

                Assert.True(task.Start(true), task.ErrorText);
                Assert.Equal(new[] { "BackupBegin", "BackupCompleted", "BackupEnd" }, steps);
                Assert.True(File.Exists(Path.Combine(backup, "Manifest.db")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(phone.BackupFolder, "HomeDomain", "Library", "AddressBook", "AddressBook.sqlitedb")),
                    File.ReadAllBytes(Stored(backup, AddressBookId)));
                Assert.False(File.Exists(Stored(backup, BackupService.GetBackupFileId("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0001.HEIC"))));
                Assert.True(device.IsHaveBackup);

                // A backup that fails is not taken for the earlier one left in the folder.
                Directory.Delete(phone.BackupFolder, true);
                device.IsHaveBackup = false;
                Assert.False(new FullBackupTask(device, backup, default(AppleBackupOptions), null, null).Start(true));
            }
        }

        [Fact]
        public void QuickBackupTakesOnlyTheListedFiles()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                device.Pair();
                string backup = phone.Root.Path("quick");
                BackupTask task = new BackupTask(device, new MutableDirectoryInfo(backup), default(AppleBackupOptions), null, null);
                task.AddQuickBackupFile(AddressBookId);
                task.SetQuickBackup();

                Assert.True(task.Start(true), task.ErrorText);
                Assert.True(File.Exists(Stored(backup, AddressBookId)));
                Assert.Equal(new[] { AddressBookId }, Directory.GetDirectories(backup).SelectMany(Directory.GetFiles).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void ABackupWithoutAManifestFailsAndTheDeviceIsBackedUpAgain()
        {
            using (TestIPhone phone = new TestIPhone(withBackup: false))
            using (AMDevice device = phone.Open())
            {
                device.Pair();
                Directory.CreateDirectory(phone.BackupFolder);
                File.WriteAllText(Path.Combine(phone.BackupFolder, "Status.plist"), "");
                FullBackupTask task = new FullBackupTask(device, phone.Root.Path("backup"), default(AppleBackupOptions), null, null);

                Assert.False(task.Start(true));
                // A backup made in vain is not taken as done: the next task backs the device up again.
                Assert.False(new FullBackupTask(device, phone.Root.Path("backup"), default(AppleBackupOptions), null, null).Start(true));
            }
        }

        [Fact]
        public void BackupPasswordIsSetThenCheckedOnce()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                device.Pair();
                List<object> steps = new List<object>();
                BackupPasswordTask set = new BackupPasswordTask(device, "", "secret", null, null);
                set.StepChanged += (sender, e) => steps.Add(e.Value);

                Assert.True(set.Start(true), set.ErrorText);
                Assert.Equal(new object[] { BackupErrorCode.DeviceIsLocked, BackupErrorCode.Unknown }, steps);
                Assert.Equal(true, device.GetValueWithSession("com.apple.mobile.backup", "WillEncrypt"));
                Assert.True(File.Exists(Path.Combine(ZALRELIN.Configuration.BaseConfig.Instance.WorkingDirectory.DefaultIOSRestoreFolder, phone.Udid, "Manifest.plist")));

                BackupCheckPasswordTask wrong = new BackupCheckPasswordTask(device, "guess", "guess", null, null);
                Assert.False(wrong.Start(true));
                Assert.Equal(1, wrong.ErrorCode);
                Assert.False(device.Info.BackupWillEncryptChecked);

                Assert.True(new BackupCheckPasswordTask(device, "secret", "secret", null, null).Start(true));
                Assert.True(device.Info.BackupWillEncryptChecked);
                // Checked once, the password is not asked of the phone again.
                Assert.True(new BackupCheckPasswordTask(device, "guess", "guess", null, null).Start(true));
            }
        }

        [Fact]
        public void CameraDatabaseIsFetchedIntoTheCacheAndRead()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                device.Pair();
                CameraDBLoadTask task = new CameraDBLoadTask(device, false, null, null);

                Assert.True(task.Start(true), task.ErrorText);
                Assert.StartsWith(ZALRELIN.Configuration.BaseConfig.Instance.WorkingDirectory.iOSCachePath, task.DBPath);
                using (CameraDB db = task.CameraDB)
                {
                    Assert.Equal(3, db.GetPhotoCount());
                }
            }
        }
    }
}
