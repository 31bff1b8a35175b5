using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Phone;
using Xunit;
using ZALRELIN.Device.Android;

namespace ZALRELIN.Device.Tests
{
    [Collection("Phone")]
    public class WirelessAdbTests
    {
        private readonly AdbFixture fixture;

        public WirelessAdbTests(AdbFixture fixture)
        {
            this.fixture = fixture;
        }

        private static WirelessADBConnection Connect(AdbPhone phone)
        {
            WirelessADBConnection connection = (WirelessADBConnection)new WirelessADBCustomConnectionInfo(phone.Serial).CreateConnection();
            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(30000));
            return connection;
        }

        [Fact]
        public void AWirelessPhoneConnectsForwardsRebootsAndDisconnects()
        {
            AdbPhone phone = fixture.NewPhone(1 << 20, 1 << 20);
            WirelessADBConnection connection = Connect(phone);
            Assert.Equal(DeviceConnectionStatus.Connected, connection.Status);
            Assert.Equal("Pixel 3", connection.DeviceInfo.Model);
            Assert.Equal("Google", connection.DeviceInfo.Manufacturer);
            Assert.Equal("google", connection.DeviceInfo.Brand);
            Assert.Equal(new Version(9, 0), connection.DeviceInfo.OSVersion);

            // The phone's port 7000 is served by a listener of the test's.
            TcpListener daemon = new TcpListener(IPAddress.Loopback, 0);
            daemon.Start();
            phone.Ports[7000] = ((IPEndPoint)daemon.LocalEndpoint).Port;
            int local = 0;
            Assert.True(connection.Forward(null, ref local, 7000));
            Assert.True(local > 0);
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, local);
                client.GetStream().Write(new byte[] { 42 }, 0, 1);
                using (TcpClient served = daemon.AcceptTcpClient())
                    Assert.Equal(42, served.GetStream().ReadByte());
            }
            Assert.True(connection.UnForward(null, local));
            daemon.Stop();

            Assert.True(connection.Shutdown(DeviceShutdownKind.Reboot, null, null).WaitDone(10000));
            Assert.False(connection.Shutdown(DeviceShutdownKind.Reboot, null, null).WaitDone(10000));
            Assert.Equal(1, phone.Reboots);
            Assert.Equal(DeviceConnectionStatus.Poweroff, connection.Status);
            // Back up, adb connects again.
            Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(30000));

            bool lost = false;
            connection.Losted += (sender, e) => lost = true;
            Assert.True(connection.Eject(EjectDeviceOptions.None, null, null).WaitDone(10000));
            Assert.True(lost);
            Assert.Equal(AndroidDeviceStatus.None, AdbHelper.GetDeviceState(null, phone.Serial));
        }

        [Fact]
        public void APhoneRebootedIntoRecoveryIsNotReady()
        {
            AdbPhone phone = fixture.NewPhone(1 << 20, 1 << 20);
            WirelessADBConnection connection = Connect(phone);
            Assert.True(connection.Shutdown(DeviceShutdownKind.RecoveryReboot, null, null).WaitDone(10000));
            Assert.Equal("recovery", phone.Mode);
            Assert.True(SpinWait.SpinUntil(() => AdbHelper.GetDeviceState(null, phone.Serial) == AndroidDeviceStatus.Recovery, 10000));

            Assert.False(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(30000));
            Assert.Equal(DeviceWorkingMode.RecoveryMode, connection.DeviceInfo.WorkingMode);
            Assert.Equal(DeviceConnectionStatus.Poweroff, connection.Status);
            connection.Eject(EjectDeviceOptions.None, null, null).WaitDone(10000);
        }
    }
}
