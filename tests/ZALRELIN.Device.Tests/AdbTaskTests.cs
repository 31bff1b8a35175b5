using System.Collections.Generic;
using System.IO;
using Phone;
using Xunit;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    [Collection("Phone")]
    public class AdbTaskTests
    {
        private readonly AdbFixture fixture;
        private readonly AdbPhone phone;

        public AdbTaskTests(AdbFixture fixture)
        {
            this.fixture = fixture;
            phone = fixture.Phone;
        }

        private ADBGetPackageVersionTask Version(string package, AdbPhone on = null)
        {
            ADBGetPackageVersionTask task = new ADBGetPackageVersionTask((on ?? phone).Serial, package, null, null);
            Assert.True(task.Start(true), task.ErrorText);
            return task;
        }

        private static void AssertNothingStaged(AdbPhone phone)
        {
            foreach (string dir in new[] { "/data/local/tmp", "/sdcard/tmp" })
                Assert.Empty(Directory.Exists(phone.Local(dir)) ? Directory.GetFiles(phone.Local(dir)) : new string[0]);
        }

        [Fact]
        public void AnApkIsPushedInstalledAndUninstalled()
        {
            string apk = fixture.MakeApk("com.example.notes", 3, "1.2", 10000);
            ADBInstallTask install = new ADBInstallTask(phone.Serial, new LocalFile(apk), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.None, null, null);
            Assert.True(install.Start(true), install.ErrorText);
            Assert.Equal("1.2", Version("com.example.notes").VersionName);
            Assert.Equal(3, Version("com.example.notes").VersionCode);
            AssertNothingStaged(phone);

            ADBShellUninstallTask uninstall = new ADBShellUninstallTask(phone.Serial, "com.example.notes", AndroidAppUninstallOptions.None, null, null);
            Assert.True(uninstall.Start(true), uninstall.ErrorText);
            Assert.Equal(0, Version("com.example.notes").VersionCode);
            uninstall = new ADBShellUninstallTask(phone.Serial, "com.example.notes", AndroidAppUninstallOptions.None, null, null);
            Assert.False(uninstall.Start(true));
            Assert.Equal("delete failed internal error", uninstall.ErrorText);
        }

        [Fact]
        public void PropertiesStorageAndFoldersAreRead()
        {
            ADBGetShellPropTask all = new ADBGetShellPropTask(phone.Serial, null, null, null);
            Assert.True(all.Start(true), all.ErrorText);
            Assert.Equal("Pixel 3", all.PropValues["ro.product.model"]);
            ADBGetShellPropTask one = new ADBGetShellPropTask(phone.Serial, "ro.build.version.sdk", null, null);
            Assert.True(one.Start(true));
            Assert.Equal("28", one.PropValue.Trim());

            Directory.CreateDirectory(phone.Local("/data/media"));
            File.WriteAllBytes(phone.Local("/data/media/a.bin"), new byte[4 << 20]);
            ADBStorageInfoTask df = new ADBStorageInfoTask(phone.Serial, "/data", null, null);
            Assert.True(df.Start(true), df.ErrorText);
            Assert.Equal(64 << 20, df.Size);
            Assert.True(df.Used >= 4 << 20);
            Assert.Equal(df.Size - df.Used, df.Free);

            ADBCreateDirectoryTask mkdir = new ADBCreateDirectoryTask(phone.Serial, "/sdcard/My Files (2)/new", true, null, null);
            Assert.True(mkdir.Start(true), mkdir.ErrorText);
            Assert.True(Directory.Exists(phone.Local("/sdcard/My Files (2)/new")));
            Assert.True(new ADBCreateDirectoryTask(phone.Serial, "/sdcard/other", null, null).Start(true));
            Assert.True(Directory.Exists(phone.Local("/sdcard/other")));

            string listing;
            Assert.True(AdbHelper.Execute(null, "shell ls /sdcard", phone.Serial, out listing));
            Assert.Contains("My Files (2)", listing);
        }

        [Fact]
        public void AnInstalledPackageIsReplacedOnlyWithOverwrite()
        {
            Assert.True(new ADBInstallTask(phone.Serial, new LocalFile(fixture.MakeApk("com.example.maps", 1, "1.0", 100)), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.None, null, null).Start(true));
            string newer = fixture.MakeApk("com.example.maps", 2, "2.0", 100);

            ADBInstallTask again = new ADBInstallTask(phone.Serial, new LocalFile(newer), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.None, null, null);
            Assert.False(again.Start(true));
            Assert.Equal((int)AndroidAppInstallErrorCode.AlreadyExists, again.ErrorCode);
            Assert.Equal("install failed already exists", again.ErrorText);
            Assert.Equal("1.0", Version("com.example.maps").VersionName);

            Assert.True(new ADBInstallTask(phone.Serial, new LocalFile(newer), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.Overwrite, null, null).Start(true));
            Assert.Equal("2.0", Version("com.example.maps").VersionName);
            AssertNothingStaged(phone);
        }

        /// <summary>
        /// A 300 KiB package on a phone with room for its push only, and on one without room for it.
        /// </summary>
        [Theory]
        [InlineData(500 << 10)]
        [InlineData(200 << 10)]
        public void TooLittleSpaceIsReportedToTheUser(long room)
        {
            AdbPhone small = fixture.NewPhone(room, room);
            string result;
            Assert.True(AdbHelper.Execute(null, "connect " + small.Serial, string.Empty, out result));
            List<object> steps = new List<object>();
            ADBInstallTask install = new ADBInstallTask(small.Serial, new LocalFile(fixture.MakeApk("com.example.big", 1, "1.0", 300 << 10)), AndroidAppInstallMedia.Auto, AndroidAppInstallOptions.None, null, null);
            install.StepChanged += (sender, e) =>
            {
                steps.Add(e.Step);
                // The user gives up when told the phone is full.
                if (object.Equals(e.Step, AndroidAppInstallStep.InsufficientStorage))
                    install.Cancel();
            };
            Assert.False(install.Start(true));
            Assert.Contains(AndroidAppInstallStep.InsufficientStorage, steps);
            Assert.Equal((int)AndroidAppInstallErrorCode.InsufficientStorage, install.ErrorCode);
            Assert.Equal(0, Version("com.example.big", small).VersionCode);
            AssertNothingStaged(small);
            AdbHelper.Execute(null, "disconnect " + small.Serial, string.Empty, out result);
        }
    }
}
