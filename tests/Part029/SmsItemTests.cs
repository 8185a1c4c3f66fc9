using System;
using System.Runtime.InteropServices;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;
using ZALRELIN.ThirdParty.Nokia;

namespace Tests.Part029
{
    public class SmsItemTests
    {
        [Fact]
        public void ATextMessageReadFromThePhoneHasItsNumberBodyTimeAndState()
        {
            DateTime time = new DateTime(2012, 3, 4, 5, 6, 7, DateTimeKind.Local);
            CA_DATA_MSG msg = new CA_DATA_MSG();
            CADataDefinitions.CA_SET_DATA_FORMAT(ref msg.iInfoField, 1);
            CADataDefinitions.CA_SET_MESSAGE_STATUS(ref msg.iInfoField, 5);
            msg.pbData = Marshal.StringToCoTaskMemUni("see you");
            msg.iDataLength = "see you".Length * 2;
            msg.bAddressCount = 1;
            msg.pAddress = PCSuitFormat.GetSMSAddressBufferFromNumbers(new[] { "5551234" });
            PCSuitFormat.ConvertDateTime2CADataDate(time, ref msg.messageDate);
            CA_ITEM_ID id = new CA_ITEM_ID { iFolderId = 3, iTemporaryID = 11, iUidLen = 2, pbUid = Marshal.AllocCoTaskMem(2) };

            SmsItem sms = new SmsItem(msg, id);

            Assert.Equal("see you", sms.Body);
            Assert.Equal("5551234", sms.Number);
            Assert.Equal(time, sms.Time);
            Assert.True(sms.Read);
            Assert.Equal(3, sms.FolderId);
        }
    }
}
