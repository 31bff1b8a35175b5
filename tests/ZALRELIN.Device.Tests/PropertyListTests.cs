using System;
using System.Collections.Generic;
using System.Text;
using Xunit;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Tests
{
    public class PropertyListTests
    {
        [Theory]
        [InlineData(NSPropertyListFormat.Xml)]
        [InlineData(NSPropertyListFormat.Binary)]
        public void NestedDictionaryReadsBackWhatWasWritten(NSPropertyListFormat format)
        {
            DateTime date = new DateTime(2020, 5, 17, 8, 30, 15, DateTimeKind.Local);
            NSArray many = new NSArray();
            for (int i = 0; i < 300; i++)
            {
                many.Add(i * 1000);
            }
            NSDictionary inner = new NSDictionary();
            inner.Add("data", new byte[] { 0, 1, 254, 255 });
            inner.Add("date", date);
            inner.Add("list", new NSArray(new object[] { "x", 2.5, false }));
            inner.Add("uid", new NSUID(3));
            NSDictionary root = new NSDictionary();
            root.Add("ascii", "Restart");
            root.Add("unicode", "Grüße 电话");
            root.Add("small", 7);
            root.Add("big", 5000000000L);
            root.Add("negative", -42);
            root.Add("real", 0.1);
            root.Add("yes", true);
            root.Add("inner", inner);
            root.Add("many", many);

            NSPropertyList read = NSPropertyList.FromData(new NSPropertyList(root).GetBytes(format));

            NSDictionary dict = read.ContentDict;
            Assert.Equal("Restart", dict["ascii"]);
            Assert.Equal("Grüße 电话", dict["unicode"]);
            Assert.Equal(7L, dict["small"]);
            Assert.Equal(5000000000L, dict["big"]);
            Assert.Equal(-42L, dict["negative"]);
            Assert.Equal(0.1, dict["real"]);
            Assert.Equal(true, dict["yes"]);
            NSDictionary readInner = (NSDictionary)dict["inner"];
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, readInner["data"]);
            Assert.Equal(date, readInner["date"]);
            Assert.Equal(new object[] { "x", 2.5, false }, ((NSArray)readInner["list"]).ToArray());
            Assert.Equal(3L, ((NSUID)readInner["uid"]).Value);
            NSArray readMany = (NSArray)dict["many"];
            Assert.Equal(300, readMany.Count);
            Assert.Equal(299000L, readMany[299]);
        }

        [Fact]
        public void ReadsHandWrittenXmlPlist()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                + "<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n"
                + "<plist version=\"1.0\">\n<dict>\n"
                + "\t<key>Status</key>\n\t<string>Success</string>\n"
                + "\t<key>ErrorCode</key>\n\t<integer>205</integer>\n"
                + "\t<key>LookupResult</key>\n\t<dict>\n\t\t<key>com.apple.mobilenotes</key>\n"
                + "\t\t<dict><key>Container</key><string>/private/var/mobile</string></dict>\n\t</dict>\n"
                + "\t<key>Hash</key>\n\t<data>\n\tAAEC\n\t</data>\n"
                + "</dict>\n</plist>\n";

            NSDictionary dict = NSDictionary.FromData(Encoding.UTF8.GetBytes(xml), NSPropertyListFormat.Xml);

            Assert.Equal("Success", dict.TryGetString("Status"));
            Assert.Equal(205, dict.TryGetValue("ErrorCode", -1));
            Assert.Equal(-1, dict.TryGetValue("Missing", -1));
            Assert.Equal(new byte[] { 0, 1, 2 }, dict.TryGetValue("Hash", (byte[])null));
            Assert.Equal("/private/var/mobile", dict.TryGetDict("LookupResult/com.apple.mobilenotes", null).TryGetString("Container"));
        }

        public enum Kind
        {
            Call,
            Alarm
        }

        public class Record
        {
            public string Name;
            public Kind Type { get; set; }
            public DateTime AddedTime { get; set; }
            public int Duration;
        }

        public class Content
        {
            public List<Record> Records { get; set; }
        }

        [Fact]
        public void SerializerRestoresObjectsFromSavedXml()
        {
            DateTime added = new DateTime(2021, 1, 2, 3, 4, 5, DateTimeKind.Local);
            Content content = new Content();
            content.Records = new List<Record>();
            content.Records.Add(new Record { Name = "Ring", Type = Kind.Alarm, AddedTime = added, Duration = 90 });
            NSDictionary saved = new NSDictionary();
            new PListSerializer().Serialize(saved, typeof(Content), content);
            byte[] xml = new NSPropertyList(saved).GetBytes(NSPropertyListFormat.Xml);

            Content read = (Content)new PListSerializer().Deserialize(NSDictionary.FromData(xml, NSPropertyListFormat.Xml), typeof(Content));

            Record record = Assert.Single(read.Records);
            Assert.Equal("Ring", record.Name);
            Assert.Equal(Kind.Alarm, record.Type);
            Assert.Equal(added, record.AddedTime);
            Assert.Equal(90, record.Duration);
        }
    }
}
