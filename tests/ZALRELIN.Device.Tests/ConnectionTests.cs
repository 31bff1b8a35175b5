using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.DriverManager;

namespace ZALRELIN.Device.Tests
{
    [Collection("Connection")]
    public class ConnectionTests
    {
        private const int Timeout = 30000;
        private readonly ConnectionFixture fixture;

        public ConnectionTests(ConnectionFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// A phone whose driver counts as installed once the installer stand-in has it.
        /// </summary>
        private static TestUsbConnection DriverlessPhone(int vid, int pid)
        {
            TestUsbConnection connection = new TestUsbConnection(new TestNode(vid, pid));
            connection.Prepare = () => ConnectionFixture.Lines(ConnectionFixture.InstalledLog, connection.Node.Id).Count > 0
                ? DeviceConnectPrepareStatus.Ready
                : DeviceConnectPrepareStatus.Connected | DeviceConnectPrepareStatus.DeviceNodeOk;
            return connection;
        }

        [Fact]
        public void ConnectingAPhoneWithoutDriverLooksUpDownloadsAndInstallsItAndReportsTheConnect()
        {
            ConnectionFixture.MakeDriverZip(Path.Combine(fixture.ServerFolder, "drivers", "12d1_1038.zip"), "android_winusb.inf");
            TestUsbConnection connection = DriverlessPhone(0x12d1, 0x1038);

            IAsyncTask task = connection.BeginConnect(DeviceConnectionToStatus.Normal, IntPtr.Zero, ConnectionOptions.None, null, null);

            Assert.True(task.WaitDone(Timeout), task.ErrorText);
            Assert.Equal(DeviceConnectionStatus.Normal, connection.Status);
            Assert.True(File.Exists(Path.Combine(fixture.DriversPath, "CloudDriverFolder", "12d1_1038", "android_winusb.inf")));
            string installed = Assert.Single(ConnectionFixture.WaitLines(ConnectionFixture.InstalledLog, connection.Node.Id));
            Assert.EndsWith(Path.Combine("12d1_1038", "android_winusb.inf"), installed);
            Assert.NotEmpty(ConnectionFixture.WaitLines(Path.Combine(fixture.ServerFolder, "reports.txt"),
                "/api/report_connection", "vid=12D1", "pid=1038", "serial=" + connection.Node.SerialNumber, "result=success"));
        }

        [Fact]
        public void ALocalDriverIsInstalledFirstAndItsUnzippedCopyDeleted()
        {
            ConnectionFixture.MakeDriverZip(Path.Combine(fixture.DriversPath, "0bb4_0c02.zip"), "local.inf");
            TestUsbConnection connection = DriverlessPhone(0x0bb4, 0x0c02);

            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Normal, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(Timeout));

            string installed = Assert.Single(ConnectionFixture.WaitLines(ConnectionFixture.InstalledLog, connection.Node.Id));
            string inf = installed.Split('\t')[1];
            Assert.StartsWith(Path.Combine(fixture.DriversPath, "0bb4"), inf);
            Assert.False(Directory.Exists(Path.GetDirectoryName(inf)));
        }

        [Fact]
        public void AnInstalledDriverIsUploadedOnceWithItsInfSignature()
        {
            string deviceId = @"USB\VID_12D1&PID_107E\" + Guid.NewGuid().ToString("N");
            string hardwareId = @"USB\VID_12D1&PID_107E&MI_01\" + Guid.NewGuid().ToString("N");
            string driverFolder = Path.Combine(fixture.Root, "installed-driver");
            Directory.CreateDirectory(driverFolder);
            File.WriteAllText(Path.Combine(driverFolder, "phone.inf"), "[Version]\nClass=USB\n");
            DriverSetupStep step = new DriverSetupStep(0, 0, "phone.inf", string.Empty, false);
            USBDriverInfo driver = new USBDriverInfo(0, 0x12d1, 0x107e, "phone", Path.Combine(driverFolder, "phone.inf"), DriverLocation.Local, 0, 0, new[] { step });
            Assert.True(new DriverInstallerTask(driver, step, IntPtr.Zero, deviceId, MobilePlatformID.Android).Start(true));
            string extracted = Path.Combine(BaseConfig.MyAppDataPath, "ExtractDriver", hardwareId.Replace('&', '#').Replace('\\', '-'));
            try
            {
                Assert.True(new UploadCloudDriverTask(hardwareId, OSUtils.GetCloudDriverOSInfo(), deviceId, "Mate", "HUAWEI").Start(true));

                string sign = HashHelper.ComputeFileMD5(Path.Combine(driverFolder, "phone.inf"), true);
                string upload = Assert.Single(File.ReadAllLines(Path.Combine(fixture.ServerFolder, "uploads", "uploads.txt")), l => l.Contains(sign));
                Assert.StartsWith(hardwareId.Replace('&', '#') + "\t" + OSUtils.GetCloudDriverOSInfo(), upload);
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(fixture.ServerFolder, "uploads", upload.Split('\t')[3])))
                    Assert.NotNull(zip.GetEntry("phone.inf"));

                Assert.False(new UploadCloudDriverTask(hardwareId, OSUtils.GetCloudDriverOSInfo(), deviceId, "Mate", "HUAWEI").Start(true));
            }
            finally
            {
                Directory.Delete(extracted, true);
                File.Delete(extracted + ".zip");
            }
        }

        [Fact]
        public void AStandardDriverIsNotUploaded()
        {
            UploadCloudDriverTask task = new UploadCloudDriverTask(@"USB\VID_18D1&PID_4EE7\" + Guid.NewGuid().ToString("N"), OSUtils.GetCloudDriverOSInfo(), "no-driver-" + Guid.NewGuid().ToString("N"), "Pixel", "Google");

            Assert.False(task.Start(true));
            Assert.Equal("BUS is a standard drive! error code 2!", task.ErrorText);
        }

        [Fact]
        public void ACloudDriverListedForTheIdsIsDownloaded()
        {
            string package = Path.Combine(fixture.ServerFolder, "drivers", "22b8_2e76.zip");
            ConnectionFixture.MakeDriverZip(package, "moto.inf");
            GetCloudDriverListTask list = new GetCloudDriverListTask(@"USB\VID_22B8&PID_2E76", "22b8", "2e76", string.Empty, OSUtils.GetCloudDriverOSInfo().ToString());
            Assert.True(list.Start(true));
            KeyValuePair<string, string> ids = Assert.Single(list.CloudDriverList).Value;

            CloudDriverDownloadTask download = new CloudDriverDownloadTask(ids.Key, ids.Value);

            Assert.True(download.Start(true));
            Assert.Equal(File.ReadAllBytes(package), File.ReadAllBytes(download.DriverFilePath));
        }

        [Fact]
        public void TheDeviceCatalogueAnswersFromWhatWasReported()
        {
            DeviceNodeInfo node = new DeviceNodeInfo(@"USB\VID_0000&PID_0000\" + Guid.NewGuid().ToString("N"));
            Assert.Null(RemoteDeviceOperate.GetDeviceFromRemote(node));
            File.WriteAllText(Path.Combine(fixture.ServerFolder, "devices.json"),
                "[{\"vid\":\"0000\",\"pid\":\"0000\",\"common_name\":\"Mate 20\",\"manufacturer\":\"HUAWEI\",\"model\":\"HMA-AL00\",\"os_type\":\"android\",\"smallicon\":\"s.png\",\"largeicon\":\"l.png\"}]");

            USBDeviceBaseInfo info = RemoteDeviceOperate.GetDeviceFromRemote(node);

            Assert.Equal("Mate 20", info.DisplayName);
            Assert.Equal("HMA-AL00", info.Model);
            Assert.Equal(MobilePlatformID.Android, info.OSPlatform);
            Assert.Same(node, info.DeviceNode);
        }

        [Fact]
        public void APhoneNotReadyIsWaitedForBeforeItIsConnected()
        {
            bool ready = false;
            TestUsbConnection connection = new TestUsbConnection(new TestNode(0x12d1, 0x1038));
            connection.Prepare = () => ready ? DeviceConnectPrepareStatus.Ready : DeviceConnectPrepareStatus.Normal;
            List<WaitReadyState> waits = new List<WaitReadyState>();
            connection.WaitReady = state => { waits.Add(state); return ready = true; };

            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Normal, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(Timeout));

            Assert.Equal(new[] { WaitReadyState.VirtualSerialMTP }, waits);
            Assert.Equal(DeviceConnectionStatus.Normal, connection.Status);
            Assert.True(connection.IsReady);
        }

        /// <summary>
        /// A node that does not work is repaired from the second pass on.
        /// </summary>
        [Fact]
        public void ABrokenNodeIsRepairedByAReplugRequest()
        {
            TestUsbConnection connection = BrokenNodePhone(true);

            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Normal, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(Timeout));

            Assert.Equal(new[] { DeviceNodeStateChange.NeedReplug }, connection.Node.Changes);
            Assert.Equal(1, connection.Node.Refreshes);
            Assert.Equal(DeviceConnectionStatus.Normal, connection.Status);
            Assert.Equal(PreventingEvents.None, connection.PreventingEvents);
        }

        [Fact]
        public void WhenTheRepairFailsTheUserIsAskedToReplugAndTheConnectGoesOn()
        {
            TestUsbConnection connection = BrokenNodePhone(false);
            DeviceConnectionTipStatus tip = DeviceConnectionTipStatus.None;
            connection.ConnectStepChanged += (sender, e) =>
            {
                if (e.Name != "NeedReplug")
                    return;
                tip = connection.TipStatus;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    connection.Node.Status = DeviceNodeStatus.Ok;
                    while (connection.IsConnecting)
                    {
                        connection.OnPlugged();
                        Thread.Sleep(50);
                    }
                });
            };

            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Normal, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(Timeout));

            Assert.Equal(DeviceConnectionTipStatus.NeedReplug, tip);
            Assert.Equal(DeviceConnectionStatus.Normal, connection.Status);
            Assert.Equal(PreventingEvents.None, connection.PreventingEvents);
        }

        /// <summary>
        /// A phone on a node that does not work: it waits fine but connects only once its node
        /// works.
        /// </summary>
        private static TestUsbConnection BrokenNodePhone(bool replugWorks)
        {
            TestUsbConnection connection = new TestUsbConnection(new TestNode(0x12d1, 0x1038));
            connection.Node.Status = DeviceNodeStatus.NotWork;
            connection.Node.ReplugWorks = replugWorks;
            connection.Prepare = () => connection.Node.Status == DeviceNodeStatus.Ok ? DeviceConnectPrepareStatus.Ready : DeviceConnectPrepareStatus.Normal;
            connection.WaitReady = state => true;
            return connection;
        }
    }
}
