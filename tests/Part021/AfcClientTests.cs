using System;
using System.Text;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;

namespace Tests.Part021
{
    public class AfcClientTests
    {
        [Fact]
        public void PacketHeaderCountsArgumentsAndData()
        {
            byte[] packet = AFCClient.BuildPacket(AFCClient.Operation.FileWrite, 9, new byte[8], 100);
            Assert.Equal("CFA6LPAA", Encoding.ASCII.GetString(packet, 0, 8));
            Assert.Equal(148UL, BitConverter.ToUInt64(packet, 8));
            Assert.Equal(48UL, BitConverter.ToUInt64(packet, 16));
            Assert.Equal(9UL, BitConverter.ToUInt64(packet, 24));
            Assert.Equal(16UL, BitConverter.ToUInt64(packet, 32));
        }
    }
}
