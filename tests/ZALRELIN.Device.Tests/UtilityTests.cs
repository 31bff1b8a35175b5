using System;
using System.IO;
using Xunit;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void UnixPathBuildsPhonePaths()
        {
            Assert.Equal("/data/local/tmp/a.apk", UnixPath.Combine("/data/local/tmp/", "a.apk"));
            Assert.Equal("/sdcard/Sounds/b.mp3", UnixPath.Combine("/sdcard", null, "Sounds", "b.mp3"));
            Assert.Equal("/var/mobile", UnixPath.GetDirectoryName("/var/mobile/Media"));
            Assert.Equal("/", UnixPath.GetDirectoryName("/sdcard"));
            Assert.Equal(string.Empty, UnixPath.GetDirectoryName("b.mp3"));
            Assert.Equal("DCIM/IMG_1.jpg", UnixPath.ChangeExtension("DCIM/IMG_1.HEIC", "jpg"));
            Assert.Equal("a.b/IMG_BURST001.JPG", UnixPath.AppendFileName("a.b/IMG.JPG", "_BURST001"));
            Assert.Equal("a.b/c", UnixPath.AppendFileName("a.b/c", string.Empty));
        }

        [Fact]
        public void BaseConfigReadsSectionsWithDefaults()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[] { "; test", "[Transfer]", "DataFolder = moved", "MultiTypeParallelism=5",
                    "[WorkingDirectory]", "RootPath=/tmp/work", "iOSCachePath=/tmp/ios" });
                BaseConfig config = new BaseConfig(file);

                Assert.Equal("moved", config.GetSection("transfer").ReadValue("DataFolder", "itransfer"));
                Assert.Equal(5, config.Transfer.MultiTypeParallelism);
                Assert.Equal("/tmp/ios", config.WorkingDirectory.iOSCachePath);
                Assert.Equal(Path.Combine("/tmp/work", "TransferCache"), config.WorkingDirectory.TransferCachePath);
                Assert.Equal("itransfer", new BaseConfig(file + ".none").GetSection("Transfer").ReadValue("DataFolder", "itransfer"));
                Assert.False(config.Drivers.WiFiUseMGA);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AppleTimesAndUuids()
        {
            DateTime time = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            Assert.Equal(610027200d, time.ToEpoch2001());
            Assert.Equal(time, DateTimeUtils.DateTimeFrom2001(610027200d, DateTimeKind.Utc));
            Assert.Equal(time.ToLocalTime(), DateTimeUtils.DateTimeFromEpoch(1588334400));

            byte[] bytes = GuidHelper.GetBytes("00112233-4455-6677-8899-AABBCCDDEEFF");
            Assert.Equal(0x00, bytes[0]);
            Assert.Equal(0x33, bytes[3]);
            Assert.Equal("00112233-4455-6677-8899-AABBCCDDEEFF", GuidHelper.ToUUIDString(GuidHelper.Parse(bytes)));
        }
    }
}
