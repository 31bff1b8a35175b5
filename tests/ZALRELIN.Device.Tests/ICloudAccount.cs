using System;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// An iCloud account of its own in the stand-in server's folder (icloud/APPLEID/), with the
    /// program's iCloud services and the native library's account folder pointed at the stand-ins,
    /// downloading into the settings' iCloudBackupFolder; and the device that reads the account's data.
    /// </summary>
    internal sealed class ICloudAccount : IDisposable
    {
        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        public readonly string AppleId = "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        public readonly string Password = "s3cret";
        public readonly string Folder;
        public readonly string DownloadFolder = BaseConfig.Instance.WorkingDirectory.iCloudBackupFolder;
        private readonly iCloudBackupAndSyncDevice device;

        public ICloudAccount(ConnectionFixture server, JObject account = null)
        {
            string host = "http://" + BaseConfig.Instance.Servers.ConnectApiHost;
            BaseConfig.Section servers = BaseConfig.Instance.GetSection("Servers");
            servers.values["iCloudLoginUrl"] = host + "/idmsa";
            servers.values["iCloudSetupUrl"] = host + "/setup";
            servers.values["iCloudConfigUrl"] = host + "/config/icloudservicesettings.json";
            setenv("ICLOUD_STANDIN", server.ServerFolder, 1);
            Folder = Path.Combine(server.ServerFolder, "icloud", AppleId);
            account = account ?? new JObject();
            account["password"] = Password;
            account["fullName"] = "Anna Berg";
            account["dsid"] = "1234567";
            Write("account.json", account);
            device = new iCloudBackupAndSyncDevice(new BackupFileInfo(Path.Combine(DownloadFolder, AppleId, "backup", "snapshot")), new Version(17, 0));
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Where the web sync keeps what it downloads.
        /// </summary>
        public string WebSyncFolder
        {
            get { return Path.Combine(DownloadFolder, AppleId, "websync"); }
        }

        public string SyncFolder
        {
            get { return Path.Combine(DownloadFolder, AppleId, "sync"); }
        }

        public string Write(string name, object content)
        {
            string path = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (content is byte[])
                File.WriteAllBytes(path, (byte[])content);
            else
                File.WriteAllText(path, content is string ? (string)content : JToken.FromObject(content).ToString());
            return path;
        }

        /// <summary>
        /// Starts the task (when it is not already) and waits for it; its success.
        /// </summary>
        public static bool Run(IAsyncTask task)
        {
            task.Start();
            Assert.True(task.AsyncWaitHandle.WaitOne(60000), "the task did not end");
            return task.IsSuccessCompleted;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
