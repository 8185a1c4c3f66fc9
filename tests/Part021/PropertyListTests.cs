using System;
using System.Text;
using Xunit;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    public class PropertyListTests
    {
        private static NSDictionary Sample()
        {
            NSDictionary dict = new NSDictionary();
            dict["Name"] = "phone";
            dict["DeviceID"] = 7;
            dict["Big"] = 0x80000000L;
            dict["Data"] = new byte[] { 1, 2, 3 };
            dict["On"] = true;
            NSDictionary inner = new NSDictionary();
            inner["SerialNumber"] = "abc";
            dict["Properties"] = inner;
            dict["List"] = new NSArray("a", 2, new NSUID(3));
            return dict;
        }

        [Theory]
        [InlineData(NSPropertyListFormat.Binary)]
        [InlineData(NSPropertyListFormat.Xml)]
        public void DictionaryRoundTripsThroughEachEncoding(NSPropertyListFormat format)
        {
            byte[] data = Sample().GetBytes(format);
            Assert.Equal(format == NSPropertyListFormat.Binary, Encoding.ASCII.GetString(data, 0, 6) == "bplist");

            NSPropertyList plist = NSPropertyList.FromData(data);
            Assert.Equal(NSDataType.Dictionary, plist.ContectType);
            NSDictionary dict = plist.ContentDict;
            Assert.Equal("phone", dict.TryGetString("Name"));
            Assert.Equal(7, dict.TryGetValue("DeviceID", 0));
            Assert.Equal(0x80000000L, dict.TryGetValue("Big", 0L));
            Assert.Equal(new byte[] { 1, 2, 3 }, dict.TryGetValue<byte[]>("Data", null));
            Assert.True(dict.TryGetValue("On", false));
            Assert.Equal("abc", ((NSDictionary)dict["Properties"]).TryGetString("SerialNumber"));
            NSArray list = dict.TryGetValue<NSArray>("List", null);
            Assert.Equal("a", list[0]);
            if (format == NSPropertyListFormat.Binary)
                Assert.Equal(3, ((NSUID)list[2]).Value);
        }

        [Fact]
        public void MissingOrMismatchedValuesGiveTheDefault()
        {
            NSDictionary dict = Sample();
            Assert.Null(dict["Nothing"]);
            Assert.Null(dict.TryGetString("Nothing"));
            Assert.Equal(5, dict.TryGetValue("Nothing", 5));
            Assert.Equal(-1, dict.TryGetValue("Name", -1));
        }

        [Fact]
        public void DateListsEncodeAsBinaryPlists()
        {
            DateTime when = new DateTime(2015, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            byte[] data = new NSPropertyList(when).ToPlist();
            NSPropertyList back = NSPropertyList.FromData(data);
            Assert.Equal(NSDataType.Date, back.ContectType);
            Assert.Equal(when, ((DateTime)back.ContentObject).ToUniversalTime());
        }
    }
}
