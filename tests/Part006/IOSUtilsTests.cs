using System;
using System.Text.RegularExpressions;
using Xunit;
using ZALRELIN.Device.IOS;

namespace Tests.Part006
{
    public class IOSUtilsTests
    {
        [Fact]
        public void SecondsFrom2001RoundTripAndZeroMeansNoDate()
        {
            var time = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Assert.Equal(599529600d, IOSUtils.DateTimeTo2001(time));
            Assert.Equal(time, IOSUtils.DateTimeFrom2001(599529600d).ToUniversalTime());
            Assert.Equal(DateTime.MinValue, IOSUtils.DateTimeFrom2001(0));
            Assert.Equal(0d, IOSUtils.DateTimeTo2001(DateTime.MinValue));
            Assert.Equal(0d, IOSUtils.DateTimeTo2001(DateTime.MinValue, 3600));
            Assert.Equal(599529600d + 3600, IOSUtils.DateTimeTo2001(time, 3600));
        }

        [Fact]
        public void LargeValuesAreReadAsTheOtherEpoch()
        {
            // Above 1e9 seconds the 2001 reading drops 1e9, and the smart reading counts from 1970.
            Assert.Equal(IOSUtils.DateTimeFrom2001(100), IOSUtils.DateTimeFrom2001(1000000100d));
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc), IOSUtils.SmartToDateTime(1.5e9).ToUniversalTime());
            Assert.Equal(new DateTime(2001, 1, 1, 0, 1, 40, DateTimeKind.Utc), IOSUtils.SmartToDateTime(100).ToUniversalTime());
        }

        [Fact]
        public void YearTakesTheFirstFourDigits()
        {
            Assert.Equal(2023, IOSUtils.UTCYearStrToInt("2023-05-01"));
            Assert.Equal(1230, IOSUtils.UTCYearStrToInt("T12:30"));
            Assert.Equal(0, IOSUtils.UTCYearStrToInt("none"));
        }

        [Fact]
        public void MusicFoldersStayBelowTheGivenCount()
        {
            for (int i = 0; i < 50; i++)
            {
                Assert.Matches(new Regex("^F0[0-2]$"), IOSUtils.GetRandomMusicName(3));
                string name = IOSUtils.GetRandomMusicName(49);
                Assert.Matches(new Regex("^F[0-9]{2}$"), name);
                Assert.True(int.Parse(name.Substring(1)) < 49);
            }
        }
    }
}
