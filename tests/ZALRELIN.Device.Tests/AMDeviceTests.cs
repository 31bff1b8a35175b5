using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Tests
{
    public class AMDeviceTests
    {
        [Fact]
        public void OpensPairsReadsAndSetsValuesFetchesAFileAndReboots()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                int arrivals = 0;
                device.Arrived += (sender, e) => arrivals++;
                Assert.Equal(1, arrivals);
                Assert.False(device.HavePairedRecord());

                Assert.Equal(LockdownErrorCode.Success, device.Pair());
                Assert.Equal(LockdownErrorCode.Success, device.ValidatePair());
                Assert.Equal(new Version(15, 7, 1), device.Info.ProductVersion);
                Assert.Equal(50000, device.Info.UsedDataDiskSize);

                Assert.Equal(LockdownErrorCode.Success, device.SetValue(null, "DeviceName", "Ann's iPhone"));
                Assert.Equal("Ann's iPhone", device.GetValueWithSession(null, "DeviceName"));
                Assert.Equal(LockdownErrorCode.Success, device.SetValueWithSession("com.apple.mobile.backup", "WillEncrypt", true));
                Assert.Equal(true, device.GetDictValueWithSession("com.apple.mobile.backup")["WillEncrypt"]);

                string local = Path.Combine(phone.Root.Folder, "copy", "Photos.sqlite");
                Assert.True(device.FileService.FileExists("/PhotoData/Photos.sqlite"));
                Assert.True(device.FileService.GetFileTask("/PhotoData/Photos.sqlite", local).Start(true));
                Assert.Equal(File.ReadAllBytes(Path.Combine(phone.Phone, "Media", "PhotoData", "Photos.sqlite")), File.ReadAllBytes(local));

                Assert.True(device.Reboot(DeviceShutdownKind.Reboot));
                Assert.Equal(3, arrivals);
                Assert.True(device.IsArrived);
                Assert.Equal(LockdownErrorCode.Success, device.ValidatePair());
            }
        }

        [Fact]
        public void PairingFailsOnALockedOrDistrustingPhoneAndWithoutItNoServiceStarts()
        {
            using (TestIPhone phone = new TestIPhone())
            using (AMDevice device = phone.Open())
            {
                phone.Set("Device.plist", "TrustComputer", false);
                Assert.Equal(LockdownErrorCode.UserDeniedPairing, device.Pair());
                Assert.Equal(LockdownErrorCode.MissingPairRecord, device.ValidatePair());
                AppleSocket socket;
                Assert.Equal(LockdownErrorCode.SessionInactive, device.StartService("com.apple.afc", out socket));
                Assert.False(device.FileService.Started);
                object value;
                Assert.Equal(LockdownErrorCode.SessionInactive, device.GetValue("com.apple.disk_usage", "TotalDataCapacity", out value));

                phone.Set("Device.plist", "TrustComputer", true);
                phone.Set("Lockdown.plist", "PasswordProtected", true);
                Assert.Equal(LockdownErrorCode.PasswordProtected, device.Pair());
                phone.Set("Lockdown.plist", "PasswordProtected", false);
                Assert.Equal(LockdownErrorCode.Success, device.Pair());

                // The phone forgets the computer: its old host id no longer opens a session.
                phone.Set("Device.plist", "PairedHosts", new NSArray());
                Assert.Equal(LockdownErrorCode.InvalidHostID, device.ValidatePair());
                Assert.Throws<InvalidOperationException>(() => device.GetValueWithSession(null, "DeviceName"));
                device.InvalidHostID();
                Assert.Equal(LockdownErrorCode.Success, device.Pair());
                Assert.Equal("Test iPhone", device.GetValueWithSession(null, "DeviceName"));
            }

            using (AMDevice absent = new AMDevice("NOT-ATTACHED"))
            {
                Assert.False(absent.IsArrived);
                Assert.Equal(LockdownErrorCode.Undefined, absent.Pair());
                Assert.Null(absent.GetValueWithSession(null, "DeviceName"));
                Assert.Null(absent.GetValuesWithSession(null));
                Assert.Equal(LockdownErrorCode.NotConnected, absent.SetValueWithSession(null, "DeviceName", "x"));
            }
        }
    }
}
