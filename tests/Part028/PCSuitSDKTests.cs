using System;
using System.IO;
using Xunit;
using ZALRELIN.Device.Symbian;
using ZALRELIN.ThirdParty.Nokia;

namespace Tests.Part028
{
    public class PCSuitSDKTests
    {
        // A phone unplugged since an earlier connect is not connected again while another phone
        // stays plugged.
        [Fact]
        public void AConnectFindsNoPhoneThatWasUnplugged()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nokia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Assert.True(PCSuite.StandIn.Phones.Plug("NOKIA1", "Nokia N8", dir));
            Assert.True(PCSuite.StandIn.Phones.Plug("NOKIA2", "Nokia N8", dir));
            try
            {
                PCSuitSDK sdk = new PCSuitSDK();
                Assert.True(sdk.Connect(@"USB\VID_0421&PID_0001\NOKIA1", "NOKIA1"));
                PCSuite.StandIn.Phones.Unplug("NOKIA1");
                Assert.Throws<SymbianConnectDeviceException>(() => sdk.Connect(@"USB\VID_0421&PID_0001\NOKIA1", "NOKIA1"));
            }
            finally
            {
                PCSuite.StandIn.Phones.Unplug("NOKIA1");
                PCSuite.StandIn.Phones.Unplug("NOKIA2");
                Directory.Delete(dir, true);
            }
        }
    }
}
