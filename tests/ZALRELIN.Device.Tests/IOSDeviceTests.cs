using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Tests
{
    [Collection("Phone")]
    public class IOSDeviceTests
    {
        static void Load(IMobileReadSync resource)
        {
            IAsyncTask task = resource.Load(null, null);
            Assert.True(task.WaitDone(10000));
            Assert.True(task.IsSuccessCompleted);
        }

        [Fact]
        public void ContactsAndNotesComeFromTheBackupAndPhotosFromTheCameraRoll()
        {
            // The test's note store has the columns of iOS 14.
            using (TestIPhone phone = new TestIPhone("14.8"))
            using (AMDevice handle = phone.Open())
            {
                IOSDevice device = new IOSDevice(new IOSDeviceConnection(handle));
                Assert.True(device.Connection.BeginConnect(DeviceConnectionToStatus.FinalConnect, System.IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(10000));
                Assert.True(device.Connection.IsOnline);
                Assert.Equal(MobilePlatformID.iOS, device.DeviceInfo.OSPlatform);
                Assert.Equal("F2LX0000", device.DeviceInfo.SerialNumber);
                Assert.True(new FullBackupTask(handle, device.BackupFolder, default(AppleBackupOptions), null, null).Start(true));

                Load(device.ContactManager);
                Assert.Equal(new[] { "Ann Lee", "Bob" }, device.ContactManager.Contacts.Select(c => c.FullName).OrderBy(n => n));
                Assert.Equal("Ann Lee", device.ContactManager.Contacts.FindByNumber("+1 555 0199").FullName);
                Assert.Equal("Family", device.ContactManager.Groups.Single().Name);
                Assert.Equal(new[] { "Local", "Work Mail" }, device.ContactManager.Accounts.Select(a => a.Name));

                Load(device.NotesManager);
                Assert.Equal("Groceries\nmilk", device.NotesManager.Folders.Single().Items.Cast<INoteItem>().Single().Content);

                Load(device.PhotoManager);
                Assert.Equal(3, device.PhotoManager.PhotoCount);
                IPhotoFolder camera = device.PhotoManager.Folders.CameraFolder;
                Assert.Equal(2, camera.Items.Count);
                IIOSPhoto live = (IIOSPhoto)camera.Items.Find("PHOTO-1");
                Assert.True(live.IsLivePhoto);
                using (Stream stream = live.Open(IOSPhotoFileType.Original, FileStreamAccess.Read, FileOptions.None))
                {
                    Assert.Equal("heic", new StreamReader(stream).ReadToEnd());
                }
                Assert.False(live.GetFile(IOSPhotoFileType.Live).Exists);
            }
        }

        /// <summary>
        /// The albums of the phone's library beside its folders (its user's album Trip, Favorites...),
        /// each with its photos, as the phone DeviceManager opens lists them.
        /// </summary>
        [Fact]
        public void AnIPhonesOwnAlbumsAreListedWithTheirPhotos()
        {
            Assert.True(DeviceManager.Start(new HandleRef(null, StandInPhone.App.Handle)));
            using (TestIPhone phone = new TestIPhone())
            {
                IOSDevice device = PhoneTransferTests.Plug(phone);
                Load(device.PhotoManager);
                IFavoriteFolder trip = device.PhotoManager.FavoriteFolders.Cast<IFavoriteFolder>().Single(f => f.SubClass == FavoriteSubClass.UserAlbum);
                Assert.Equal("Trip", trip.Title);
                IFavoriteItem video = trip.Items.Cast<IFavoriteItem>().Single();
                Assert.Equal("VIDEO-2", video.MediaId);
                Assert.Equal("IMG_0002.MOV", ((IPhoto)video.Media).FileName);
            }
        }
    }
}
