using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Android.Hardware.Usb;
using Xunit;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Tests
{
    // The namespace ZALRELIN.DeviceHelper would hide the class from here.
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    // The USB watch keeps one notification for the process, which DeviceManager's tests take too.
    [Collection("Phone")]
    public class UsbNotifierTests
    {
        readonly BlockingCollection<Tuple<IEnumDevNodeInfo, bool>> events = new BlockingCollection<Tuple<IEnumDevNodeInfo, bool>>();

        public UsbNotifierTests()
        {
            Assert.True(DeviceHelper.RegisterDevicesNotify(new HandleRef(null, StandInPhone.App.Handle), (info, arrival) => events.Add(Tuple.Create(info, arrival)), null));
        }

        Tuple<IEnumDevNodeInfo, bool> Next()
        {
            Assert.True(events.TryTake(out Tuple<IEnumDevNodeInfo, bool> e, 5000));
            return e;
        }

        [Fact]
        public void AUsbPhoneAddedToTheStandInsListIsReported()
        {
            UsbDevice phone = StandInPhone.AndroidPhone("/dev/bus/usb/001/007", "PIXEL007");

            StandInPhone.Usb.Attach(phone);
            var arrived = Next();
            Assert.True(arrived.Item2);
            Assert.Equal("/dev/bus/usb/001/007", arrived.Item1.InstanceId);
            Assert.Equal(DeviceClassGuids.AndroidUSBClassId, arrived.Item1.ClassGuid);
            Assert.Equal(DevNodeStatus.Succeed, arrived.Item1.Status);
            Assert.Equal("18D1", DeviceHelper.GetVid(arrived.Item1.InstanceId));
            Assert.Equal("PIXEL007", DeviceHelper.GetSerialNumber(arrived.Item1.InstanceId));
            Assert.Equal(USBConnectionStatus.DeviceConnected, DeviceHelper.GetDeviceNodeConnectionStatus(arrived.Item1.InstanceId));

            StandInPhone.Usb.Detach(phone);
            var left = Next();
            Assert.False(left.Item2);
            Assert.Equal("/dev/bus/usb/001/007", left.Item1.InstanceId);
            Assert.Equal(USBConnectionStatus.NoDeviceConnected, DeviceHelper.GetDeviceNodeConnectionStatus("/dev/bus/usb/001/007"));
            Assert.Null(DeviceHelper.GetIOInterface("/dev/bus/usb/001/007"));
        }

        [Fact]
        public void OpeningAsksPermissionThenControlTransfersReachTheDeviceUntilItLeaves()
        {
            UsbDevice phone = StandInPhone.AndroidPhone("/dev/bus/usb/002/003", "PIXEL203");
            StandInPhone.Usb.Attach(phone);
            try
            {
                IUSBIOInterface io = DeviceHelper.GetIOInterface("/dev/bus/usb/002/003");
                byte[] descriptor = new byte[18];

                // The first open starts the background open, which finds no permission and asks
                // the user; the stand-in's user grants it and the open task's retry (5 s later)
                // opens the device.
                Assert.False(DeviceHelper.StartListen("/dev/bus/usb/002/003", StandInPhone.App.Handle));
                Assert.False(io.IOCtl(0, 0x80, 6, 0x0100, 0, descriptor, 0, 18));
                Assert.True(SpinWait.SpinUntil(() => StandInPhone.Usb.HasPermission(phone), 5000));
                Assert.True(SpinWait.SpinUntil(() => io.Open(StandInPhone.App.Handle), 15000));

                Assert.True(io.IOCtl(0, 0x80, 6, 0x0100, 0, descriptor, 0, 18));
                Assert.Equal(new byte[] { 18, 1 }, descriptor.Take(2));
                Assert.Equal(0x18D1, descriptor[8] | descriptor[9] << 8);

                StandInPhone.Usb.Detach(phone);
                Assert.False(io.IOCtl(0, 0x80, 6, 0x0100, 0, descriptor, 0, 18));
            }
            finally
            {
                if (StandInPhone.Usb.DeviceList.ContainsKey(phone.DeviceName))
                {
                    StandInPhone.Usb.Detach(phone);
                }
            }
        }

        /// <summary>
        /// The interfaces of the class among this test's devices (bus 003).
        /// </summary>
        static System.Collections.Generic.List<IEnumDevNodeInfo> Enum(Guid classGuid)
        {
            return DeviceHelper.SetupEnumDeviceInterfaces(classGuid, null, true, true, true).Where(i => i.InstanceId.StartsWith("/dev/bus/usb/003/")).ToList();
        }

        [Fact]
        public void InterfaceEnumerationFindsOneInterfaceOfTheAskedClassPerDevice()
        {
            UsbDevice android = StandInPhone.AndroidPhone("/dev/bus/usb/003/002", "PIXEL302");
            UsbDevice iphone = new UsbDevice("/dev/bus/usb/003/005", 0x05AC, 0x12A8, UsbClass.PerInterface, 0, 0, "Apple Inc.", "iPhone", "00008030",
                new UsbInterface(0, UsbClass.StillImage, 1, 1, new UsbEndpoint(0x81, 2, 512, 0), new UsbEndpoint(0x02, 2, 512, 0)),
                new UsbInterface(1, UsbClass.VendorSpec, 0xFE, 2, new UsbEndpoint(0x85, 2, 512, 0), new UsbEndpoint(0x04, 2, 512, 0)),
                new UsbInterface(2, UsbClass.VendorSpec, 0xFD, 1, new UsbEndpoint(0x86, 3, 8, 10)));
            StandInPhone.Usb.Attach(android);
            StandInPhone.Usb.Attach(iphone);
            try
            {
                var adb = Enum(DeviceClassGuids.AndroidUSBClassId);
                var usbmux = Enum(DeviceClassGuids.IOSUSBInterfaceId);
                var wpd = Enum(DeviceClassGuids.GUID_DEVINTERCLASS_WPD).Select(i => i.InstanceId).ToList();

                Assert.Equal(new[] { "/dev/bus/usb/003/002#1" }, adb.Select(i => i.InstanceId));
                Assert.Equal(new[] { "/dev/bus/usb/003/005#1" }, usbmux.Select(i => i.InstanceId));
                Assert.Equal(new[] { "/dev/bus/usb/003/002#0", "/dev/bus/usb/003/005#0" }, wpd.OrderBy(id => id));
                Assert.Equal(DeviceClassGuids.IOSUSBInterfaceId, DeviceHelper.GetDeviceNodeInterfaceGuid(usbmux[0].Handle));
                Assert.Empty(Enum(Guid.Empty));
            }
            finally
            {
                StandInPhone.Usb.Detach(android);
                StandInPhone.Usb.Detach(iphone);
            }
        }
    }
}
