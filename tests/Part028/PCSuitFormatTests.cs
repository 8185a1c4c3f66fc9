using System;
using System.Runtime.InteropServices;
using Xunit;
using ZALRELIN.Device.Symbian;
using ZALRELIN.ThirdParty.Nokia;

namespace Tests.Part028
{
    public class PCSuitFormatTests
    {
        [Fact]
        public void AMessageTimeWrittenForThePhoneReadsBackAsTheSameLocalTime()
        {
            DateTime sent = new DateTime(2013, 7, 14, 21, 5, 9, DateTimeKind.Local);
            CA_DATA_DATE date = new CA_DATA_DATE();
            PCSuitFormat.ConvertDateTime2CADataDate(sent, ref date);

            Assert.Equal(sent, PCSuitFormat.ConvertPIMDataDate(date));
            // A date the phone leaves blank reads as no date at all.
            Assert.Equal(new DateTime(), PCSuitFormat.ConvertPIMDataDate(new CA_DATA_DATE()));
        }

        [Fact]
        public void TheRecipientsOfAMessageGoToThePhoneAsGsmAddresses()
        {
            IntPtr buffer = PCSuitFormat.GetSMSAddressBufferFromNumbers(new[] { "+441234", "5678" });
            try
            {
                int size = Marshal.SizeOf(typeof(CA_DATA_ADDRESS));
                CA_DATA_ADDRESS second = (CA_DATA_ADDRESS)Marshal.PtrToStructure(buffer + size, typeof(CA_DATA_ADDRESS));

                Assert.Equal(size, second.iSize);
                Assert.Equal((int)CAPI_SMS_ADDRESS_INFO.GSM_ADDRESS_INFO, second.iAddressInfo);
                Assert.Equal("5678", Marshal.PtrToStringUni(second.pstrAddress));
                Marshal.FreeCoTaskMem(second.pstrAddress);
                Marshal.FreeCoTaskMem(((CA_DATA_ADDRESS)Marshal.PtrToStructure(buffer, typeof(CA_DATA_ADDRESS))).pstrAddress);
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }
    }
}
