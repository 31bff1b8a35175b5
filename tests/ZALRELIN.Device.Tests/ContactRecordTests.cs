using Xunit;
using ZALRELIN.Device.IOS.Calendars;
using ZALRELIN.Device.IOS.Contacts;

namespace ZALRELIN.Device.Tests
{
    public class ContactRecordTests
    {
        [Fact]
        public void RecordsParseTheirKeysAndConvertLabelsForThePhone()
        {
            ContactRecord.NormalPropertyRecord number = new ContactRecord.NormalPropertyRecord();
            number.Key = "3/17/5";
            Assert.Equal(new object[] { 3, "17", 5 }, new object[] { number.typeId, number.ownerId, number.Id });
            Assert.Equal("3/17/5", number.FormatKey());

            number.name = ((int)PropertyLabelId.Mobile).ToString();
            number.OnSerialization(null);
            Assert.Equal(new[] { "17" }, number.contact);
            Assert.Equal("mobile", number.type);
            Assert.Null(number.label);
            number.name = "Cabin";
            number.OnSerialization(null);
            Assert.Equal(new[] { "other", "Cabin" }, new[] { number.type, number.label });
            number.name = ((int)PropertyLabelId.iPhone).ToString();
            number.OnSerialization(null);
            Assert.Equal(new[] { "other", "iPhone" }, new[] { number.type, number.label });
            number.type = "home";
            number.label = null;
            number.OnDeserialization(null);
            Assert.Equal(((int)PropertyLabelId.Home).ToString(), number.name);

            ContactRecord.IMAddressPropertyRecord im = new ContactRecord.IMAddressPropertyRecord();
            im.type = "other";
            im.service = "Skype";
            im.OnDeserialization(null);
            Assert.Equal(((int)PropertyLabelId.Skype).ToString(), im.name);
            im.OnSerialization(null);
            Assert.Equal(new[] { "skype", "Skype" }, new[] { im.service, im.label });

            GroupRecord group = new GroupRecord();
            group.Key = "Group/7";
            Assert.Equal(7, group.Id);
            CalendarEntityRecord calendar = new CalendarEntityRecord();
            calendar.Key = "2/9";
            Assert.Equal(9, calendar.Id);
            Assert.Equal("com.apple.contacts.Contact", new ContactRecord().EntityName);
        }
    }
}
