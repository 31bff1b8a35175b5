using System;
using System.IO;
using ZALRELIN.Configuration;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// A stand-in iPhone's folder built for one test (see stubs/iPhone/StandInIPhone.cs): its
    /// lockdown values, Photos.sqlite and a photo in its Media tree, and a backup holding its address book, notes,
    /// Safari bookmarks and a camera roll photo, with the Manifest.db that lists them. Dispose unplugs it and removes
    /// what the computer kept of it.
    /// </summary>
    public sealed class TestIPhone : IDisposable
    {
        /// <summary>
        /// The computer's pair records and iOS working folders for all tests.
        /// </summary>
        static readonly string Host = Path.Combine(Path.GetTempPath(), "ziphone-host-" + Environment.ProcessId);

        public readonly TestDb Root = new TestDb();
        public readonly string Udid = Guid.NewGuid().ToString("N") + "00000000";

        static TestIPhone()
        {
            BaseConfig.Instance.GetSection("iPhone").values["LockdownFolder"] = Path.Combine(Host, "Lockdown");
            BaseConfig.Instance.WorkingDirectory.values["iOSCachePath"] = Path.Combine(Host, "Cache");
            BaseConfig.Instance.WorkingDirectory.values["DefaultIOSRestoreFolder"] = Path.Combine(Host, "Restore");
            BaseConfig.Instance.WorkingDirectory.values["DefaultIOSBackupFolder"] = Path.Combine(Host, "Backup");
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                if (Directory.Exists(Host))
                {
                    Directory.Delete(Host, true);
                }
            };
        }

        public TestIPhone(string version = "15.7.1", bool withBackup = true)
        {
            NSDictionary lockdown = new NSDictionary();
            lockdown.Add("UniqueDeviceID", Udid);
            lockdown.Add("ProductVersion", version);
            lockdown.Add("DeviceName", "Test iPhone");
            lockdown.Add("ProductType", "iPhone13,2");
            lockdown.Add("SerialNumber", "F2LX0000");
            NSDictionary disk = new NSDictionary();
            disk.Add("TotalDataCapacity", 64000L);
            disk.Add("TotalDataAvailable", 14000L);
            lockdown.Add("com.apple.disk_usage", disk);
            Directory.CreateDirectory(Phone);
            lockdown.Save(Path.Combine(Phone, "Lockdown.plist"), NSPropertyListFormat.Xml);
            PhotoDBTests.CreatePhotos(new TestDb(Path.Combine(Phone, "Media", "PhotoData")), new Version(version).Major);
            File.WriteAllText(new TestDb(Path.Combine(Phone, "Media", "DCIM", "100APPLE")).Path("IMG_0001.HEIC"), "heic");
            if (withBackup)
            {
                TestDb backup = new TestDb(BackupFolder);
                ContactDBTests.CreateBackup(backup);
                NotesDBTests.AddBody(NotesDBTests.CreateStore(new TestDb(backup.Path("AppDomainGroup-group.com.apple.notes"))), 1, "Groceries\nmilk");
                BookmarkDBTests.CreateBookmarks(new TestDb(backup.Path(Path.Combine("HomeDomain", "Library", "Safari"))));
                string photo = backup.Path(Path.Combine("CameraRollDomain", "Media", "DCIM", "100APPLE", "IMG_0001.HEIC"));
                Directory.CreateDirectory(Path.GetDirectoryName(photo));
                File.WriteAllText(photo, "heic");
                using (BackupManifestDB manifest = new BackupManifestDB(backup.Path("Manifest.db")))
                {
                    foreach (string file in Directory.GetFiles(BackupFolder, "*", SearchOption.AllDirectories))
                    {
                        string relative = Path.GetRelativePath(BackupFolder, file).Replace('\\', '/');
                        int slash = relative.IndexOf('/');
                        if (slash > 0)
                        {
                            manifest.AddNode(MBFileRecord.CreateFile(new MutableFileInfo(file), null, relative.Substring(0, slash), relative.Substring(slash + 1), true));
                        }
                    }
                }
                new NSDictionary { { "Version", "10.0" } }.Save(backup.Path("Manifest.plist"), NSPropertyListFormat.Xml);
            }
        }

        public string Phone
        {
            get { return Root.Path("phone"); }
        }

        public string BackupFolder
        {
            get { return Path.Combine(Phone, "Backup"); }
        }

        /// <summary>
        /// Sets a value in one of the phone's lists: Lockdown.plist or Device.plist.
        /// </summary>
        public void Set(string list, string key, object value)
        {
            string file = Path.Combine(Phone, list);
            NSDictionary state = File.Exists(file) ? NSDictionary.FromFile(file) : new NSDictionary();
            state[key] = value;
            state.Save(file, NSPropertyListFormat.Xml);
        }

        /// <summary>
        /// Plugs the phone in and opens it.
        /// </summary>
        public AMDevice Open()
        {
            DeviceListener.Attach(Phone);
            return new AMDevice(Udid);
        }

        public void Dispose()
        {
            DeviceListener.Detach(Udid);
            string record = Path.Combine(Host, "Lockdown", Udid + ".plist");
            if (File.Exists(record))
            {
                File.Delete(record);
            }
            foreach (string folder in new[] { "Cache", "Restore", "Backup" })
            {
                if (Directory.Exists(Path.Combine(Host, folder, Udid)))
                {
                    Directory.Delete(Path.Combine(Host, folder, Udid), true);
                }
            }
            Root.Dispose();
        }
    }
}
