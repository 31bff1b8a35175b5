using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Phone;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// An adb server of the tests' own, on a free port that the settings name, and a stand-in phone
    /// connected to it (Phone). Tests that use adb or the USB watch share it, one at a time.
    /// </summary>
    public class AdbFixture : IDisposable
    {
        private readonly List<AdbPhone> phones = new List<AdbPhone>();

        public AdbFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "zalrelin-adb-" + Guid.NewGuid().ToString("N"));
            BaseConfig.Instance.GetSection("Adb").values["ServerPort"] = FreePort().ToString();
            BaseConfig.Instance.GetSection("Adb").values["PollInterval"] = "300";
            string result;
            Assert.True(AdbHelper.StartServer(null));
            Phone = NewPhone(64 << 20, 64 << 20);
            Assert.True(AdbHelper.Execute(null, "connect " + Phone.Serial, string.Empty, out result), result);
            Assert.Equal(AndroidDeviceStatus.Device, AdbHelper.GetDeviceState(null, Phone.Serial));
        }

        public string Root { get; private set; }

        public AdbPhone Phone { get; private set; }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A stand-in phone (a Pixel 3 on Android 9) in a folder of its own, with /data and /sdcard of
        /// the sizes given; not connected to adb.
        /// </summary>
        public AdbPhone NewPhone(long data, long sdcard)
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            JsonObject props = new JsonObject { ["ro.product.model"] = "Pixel 3", ["ro.product.manufacturer"] = "google", ["ro.product.brand"] = "google",
                ["ro.build.version.release"] = "9", ["ro.build.version.sdk"] = "28", ["ro.product.name"] = "blueline", ["ro.product.device"] = "blueline" };
            JsonObject state = new JsonObject { ["properties"] = props, ["storage"] = new JsonObject { ["/data"] = data, ["/sdcard"] = sdcard } };
            File.WriteAllText(Path.Combine(folder, "phone.json"), state.ToJsonString());
            AdbPhone phone = new AdbPhone(folder, 0);
            phones.Add(phone);
            return phone;
        }

        /// <summary>
        /// An APK as the stand-in phone reads it: a zip with a text manifest, and filler to its size.
        /// </summary>
        public string MakeApk(string package, int versionCode, string versionName, int size)
        {
            string file = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".apk");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                if (package != null)
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
                        writer.Write("<manifest package=\"{0}\" android:versionCode=\"{1}\" android:versionName=\"{2}\"/>", package, versionCode, versionName);
                }
                using (Stream filler = zip.CreateEntry("classes.dex", CompressionLevel.NoCompression).Open())
                    filler.Write(new byte[size], 0, size);
            }
            return file;
        }

        public void Dispose()
        {
            AdbHelper.Execute(null, "kill-server", string.Empty, out string result);
            foreach (AdbPhone phone in phones)
                phone.Dispose();
            Directory.Delete(Root, true);
        }
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<AdbFixture>
    {
    }

    /// <summary>
    /// A local file as the program reads one.
    /// </summary>
    public class LocalFile : IFileProvider
    {
        private readonly FileInfo info;

        public LocalFile(string path)
        {
            info = new FileInfo(path);
        }

        public bool Exists { get { return info.Exists; } }
        public long Length { get { return info.Length; } }
        public string GetFileName() { return info.Name; }
        public string GetFileExtension() { return info.Extension; }
        public Stream OpenRead(FileOptions options = FileOptions.None) { return info.OpenRead(); }
        public void Dispose() { }
    }
}
