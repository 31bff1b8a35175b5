using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Android.Hardware.Usb;
using Phone;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Device.Transfer;
using ZALRELIN.DeviceHelper.AndroidHelper;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// Tests that play the program running on the phone itself (OSUtils.IsAndroid), which no other
    /// test may see; they run alone. DeviceManager asks adb too, so they have their adb server.
    /// </summary>
    [CollectionDefinition("On the phone", DisableParallelization = true)]
    public class OnThePhoneCollection : ICollectionFixture<AdbFixture>
    {
    }

    /// <summary>
    /// Local mode: on Android, DeviceManager opens the phone the program runs on, over its app at
    /// 127.0.0.1; its contacts are those of the phone's own store (LocalContactManager).
    /// </summary>
    [Collection("On the phone")]
    public class LocalModeTests
    {
        /// <summary>
        /// Runs body with the phone the program runs on opened by DeviceManager (its app on a folder
        /// of its own), and puts the settings back after.
        /// </summary>
        private static void OnThePhone(Action<AndroidDevice> body)
        {
            string folder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            AppServer app = new AppServer(folder, 0);
            app.Start();
            BaseConfig.Section daemon = BaseConfig.Instance.GetSection("Daemon");
            string port;
            daemon.values.TryGetValue("ListenPort", out port);
            daemon.values["ListenPort"] = app.Port.ToString();
            global::Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(Directory.CreateDirectory(Path.Combine(folder, "sdcard")).FullName);
            AndroidDevice device = null;
            DeviceListChangedEventHandler inserted = delegate(IMobileDevice d)
            {
                IAndroidDeviceConnection connection = d.Connection as IAndroidDeviceConnection;
                if (connection != null && connection.IsLocalConnection)
                    device = (AndroidDevice)d;
            };
            DeviceManager.DeviceInserted += inserted;
            OSUtils.IsAndroid = true;
            try
            {
                Assert.True(DeviceManager.Start(new HandleRef(null, StandInPhone.App.Handle)));
                Assert.True(SpinWait.SpinUntil(() => device != null && device.Connection.Status == DeviceConnectionStatus.FinalConnect, 20000));
                Assert.True(device.Connection.IsLocalConnection);
                Assert.Equal("127.0.0.1", device.Connection.DeviceInfo.Address);
                body(device);
            }
            finally
            {
                OSUtils.IsAndroid = false;
                DeviceManager.Stop();
                DeviceManager.DeviceInserted -= inserted;
                if (port != null)
                    daemon.values["ListenPort"] = port;
                else
                    daemon.values.Remove("ListenPort");
                global::Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File("/sdcard");
                app.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ContactsOfThePhonesOwnStoreLoadAndSave()
        {
            OnThePhone(delegate(AndroidDevice device)
            {
                string name = "Local" + Guid.NewGuid().ToString("N").Substring(0, 8);
                TRawContact raw = new TRawContact();
                raw.names = new TPersonName { givenName = name, familyName = "One" };
                raw.numbers = raw.addItem(raw.numbers, new TypeItem { type = "2", value = "300" });
                Assert.Equal(1, LocalContactManager.Instance.insert(raw));

                ContactList contacts = device.ContactManager.Contacts;
                Assert.True(contacts.Load(null, null).WaitDone(20000));
                IContact one = contacts.Single(c => c.GivenName == name);
                Assert.Equal("300", one.PhoneNumbers.Single().Value);

                one.FamilyName = "Uno";
                one.SetModified();
                contacts.Add(name, null, "Two").PhoneNumbers.Add("2", "301");
                ConcurrentBag<SyncItemAction> actions = new ConcurrentBag<SyncItemAction>();
                Assert.True(contacts.Save(null, (s, e) => actions.Add(e.Action), null).WaitDone(20000));
                Assert.Equal(new[] { SyncItemAction.Add, SyncItemAction.Saving }, actions.OrderBy(a => a));

                TRawContact[] stored = LocalContactManager.Instance.query(false).Where(c => c.names != null && c.names.givenName == name).ToArray();
                Assert.Equal(new[] { "Two", "Uno" }, stored.Select(c => c.names.familyName).OrderBy(n => n));
                Assert.Equal("301", stored.Single(c => c.names.familyName == "Two").numbers.Single().value);

                Assert.True(contacts.Load(null, null).WaitDone(20000));
                contacts.Single(c => c.GivenName == name && c.FamilyName == "Two").Delete();
                Assert.True(contacts.Save(null, null).WaitDone(20000));
                Assert.Equal(new[] { "Uno" }, LocalContactManager.Instance.query(false).Where(c => c.names != null && c.names.givenName == name).Select(c => c.names.familyName));
            });
        }

        /// <summary>
        /// OTG by USB: an iPhone plugged into the phone (its usbmux interface FF/FE/02, its UDID as
        /// serial) is opened once the user allows it and handed to the Apple USB service, which lists
        /// it: its IOSDevice comes up, gives its contacts to the phone and goes when its cable is
        /// pulled. Plugged in again, it goes from the list when DeviceManager stops the service.
        /// </summary>
        [Fact]
        public void AnIPhonePluggedIntoThePhoneComesUpUntilItsCableIsPulled()
        {
            using (TestIPhone phone = new TestIPhone())
            {
                BaseConfig.Instance.GetSection("iPhone").values["UsbFolder"] = phone.Root.Folder;
                UsbDevice usb = new UsbDevice("/dev/bus/usb/005/002", 0x05AC, 0x12A8, UsbClass.PerInterface, 0, 0, "Apple Inc.", "iPhone", phone.Udid,
                    new UsbInterface(1, UsbClass.VendorSpec, 0xFE, 2, new UsbEndpoint(0x85, 2, 512, 0), new UsbEndpoint(0x04, 2, 512, 0)));
                BlockingCollection<IMobileDevice> changes = new BlockingCollection<IMobileDevice>();
                DeviceListChangedEventHandler changed = d => { if (d is IOSDevice) changes.Add(d); };
                DeviceManager.DeviceInserted += changed;
                DeviceManager.DeviceRemoved += changed;
                try
                {
                    OnThePhone(delegate(AndroidDevice device)
                    {
                        StandInPhone.Usb.Attach(usb);
                        IMobileDevice source, gone;
                        Assert.True(changes.TryTake(out source, 20000));
                        Assert.Equal(phone.Udid, source.Connection.DeviceInfo.Id);
                        Assert.True(Interop.DeviceHelper.IsDeviceExists(usb.DeviceName));
                        Assert.True(SpinWait.SpinUntil(() => source.Connection.Status == DeviceConnectionStatus.FinalConnect, 15000));
                        OTGHuaWeiDeviceTransferTask transfer = new OTGHuaWeiDeviceTransferTask(source, device, TransferContentType.Contacts, TransferOptions.None, null, null);
                        transfer.Tasks.Add(new ContactsTransferTask(source, device, TransferOptions.None, null, null));
                        Assert.True(transfer.LoadContent(ExpectTaskState.ScheduleCompleted, SyncLoadKind.Normal, TransferLoadContentMode.BackupContent, MobileResLoadWay.AccurateEnum, null, null).IsSuccessCompleted);
                        transfer.Start();
                        Assert.True(transfer.WaitDone(20000), transfer.ErrorText);
                        Assert.Equal(2, transfer.TotalSucceededCount);

                        StandInPhone.Usb.Detach(usb);
                        Assert.True(changes.TryTake(out gone, 5000));
                        Assert.Same(source, gone);
                        Assert.False(Interop.DeviceHelper.IsDeviceExists(usb.DeviceName));
                        Assert.DoesNotContain(source, DeviceManager.Devices);
                        StandInPhone.Usb.Attach(usb);
                        Assert.True(changes.TryTake(out source, 20000));
                    });
                    Assert.True(SpinWait.SpinUntil(() => DeviceListener.Devices.FindDevice(phone.Udid) == null, 5000));
                }
                finally
                {
                    StandInPhone.Usb.Detach(usb);
                    BaseConfig.Instance.GetSection("iPhone").values.Remove("UsbFolder");
                    DeviceManager.DeviceInserted -= changed;
                    DeviceManager.DeviceRemoved -= changed;
                }
            }
        }

        /// <summary>
        /// OTG: an iPhone plugged into the phone gives its contacts to the phone's own store; they
        /// are loaded first from the backup the transfer makes, its cache, which is cleared after.
        /// </summary>
        [Fact]
        public void AnIPhonesContactsMoveOntoThePhoneAndTheCacheIsClearedAfter()
        {
            OnThePhone(delegate(AndroidDevice device)
            {
                using (TestIPhone phone = new TestIPhone())
                {
                    IOSDevice source = PhoneTransferTests.Plug(phone);
                    int before = LocalContactManager.Instance.query(false).Count(c => c.names != null && c.names.familyName == "Lee");
                    OTGHuaWeiDeviceTransferTask transfer = new OTGHuaWeiDeviceTransferTask(source, device, TransferContentType.Contacts, TransferOptions.None, null, null);
                    transfer.Tasks.Add(new ContactsTransferTask(source, device, TransferOptions.None, null, null));
                    Assert.True(transfer.LoadContent(ExpectTaskState.ScheduleCompleted, SyncLoadKind.Normal, TransferLoadContentMode.BackupContent, MobileResLoadWay.AccurateEnum, null, null).IsSuccessCompleted);
                    Assert.Equal(2, transfer.TotalContentCount);

                    transfer.Start();
                    Assert.True(transfer.WaitDone(20000), transfer.ErrorText);
                    Assert.Equal(2, transfer.TotalSucceededCount);
                    Assert.Equal(before + 1, LocalContactManager.Instance.query(false).Count(c => c.names != null && c.names.givenName == "Ann" && c.names.familyName == "Lee"));

                    Assert.True(Directory.Exists(source.BackupFolder.FullName));
                    Assert.True(MobileDeviceTransferTask.ClearTransferCacheFiles(ExpectTaskState.Running, TransferClearCacheFilesOptions.Default, null, null).WaitDone(20000));
                    Assert.False(Directory.Exists(source.BackupFolder.FullName));
                }
            });
        }

        /// <summary>
        /// The paths in the media store of the phone whose card is card, as far as they can be read.
        /// </summary>
        private static string[] Scanned(string card)
        {
            try
            {
                return new AppStore(Path.GetDirectoryName(card)).Load("media").Elements("item").Select(e => (string)e.Element("path")).OrderBy(f => f).ToArray();
            }
            catch (XmlException)
            {
                return new string[0];
            }
        }

        /// <summary>
        /// OTG: an iPhone's camera photos and videos (alone, and with its contacts) are read over
        /// AFC into the camera folder of the phone's card and scanned there; the progress reaches 100.
        /// Run several times, as the AFC branch and the contacts' branch run side by side.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnIPhonesCameraRollMovesIntoThePhonesCameraFolder(bool withContacts)
        {
            OnThePhone(delegate(AndroidDevice device)
            {
                string card = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                string camera = Path.Combine(card, "DCIM", "Camera");
                using (TestIPhone phone = new TestIPhone())
                {
                    File.WriteAllText(Path.Combine(phone.Phone, "Media", "DCIM", "100APPLE", "IMG_0002.MOV"), "mov");
                    IOSDevice source = PhoneTransferTests.Plug(phone);
                    for (int run = 0; run < 3; run++)
                    {
                        OTGHuaWeiDeviceTransferTask transfer = new OTGHuaWeiDeviceTransferTask(source, device, TransferContentType.CameraPhotos, TransferOptions.None, null, null);
                        if (withContacts)
                            transfer.Tasks.Add(new ContactsTransferTask(source, device, TransferOptions.None, null, null));
                        transfer.Tasks.Add(new AfcCameraPhotosTransferTask(source, device, TransferOptions.None, null, null));
                        transfer.Tasks.Add(new AfcCameraVideosTransferTask(source, device, TransferOptions.None, null, null));
                        Assert.True(transfer.LoadContent(ExpectTaskState.ScheduleCompleted, SyncLoadKind.Normal, TransferLoadContentMode.BackupContent, MobileResLoadWay.AccurateEnum, null, null).IsSuccessCompleted);
                        ConcurrentQueue<int> progress = new ConcurrentQueue<int>();
                        transfer.ProgressChanged += (sender, e) => progress.Enqueue(e.ProgressPercentage);
                        bool insufficient = false;
                        transfer.StepChanged += (sender, e) => insufficient |= e.Name == "InsufficientSpace";

                        transfer.Start();
                        Assert.True(transfer.WaitDone(30000), transfer.ErrorText);
                        Assert.Equal(withContacts ? 4 : 2, transfer.TotalSucceededCount);
                        string[] files = Directory.GetFiles(camera).OrderBy(f => f).ToArray();
                        Assert.Equal(new[] { "heic", "mov" }, files.Select(File.ReadAllText));
                        // The scans are sent, not waited for.
                        Assert.True(SpinWait.SpinUntil(() => files.SequenceEqual(Scanned(card)), 5000));
                        Assert.False(insufficient);
                        Assert.Contains(progress, p => p > 0 && p < 100);
                        Assert.Equal(100, progress.Max());
                        Directory.Delete(camera, true);
                    }
                }
            });
        }
    }
}
