using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZALRELIN.Device.IOS.Protocols;

namespace Tests.Part021
{
    [Collection("iPhone peer")]
    public class DeviceListenerTests
    {
        private readonly IPhonePeer peer;

        public DeviceListenerTests(IPhonePeer peer)
        {
            this.peer = peer;
        }

        [Fact]
        public void PluggedAndUnpluggedPhonesAreTold()
        {
            List<bool> arrived = new List<bool>();
            peer.Unplug.Reset();
            using (AMDevice device = new AMDevice(IPhonePeer.ListenUdid))
            {
                device.Arrived += (s, e) => arrived.Add(e.IsArrived);
                Assert.False(device.IsArrived);
                try
                {
                    Assert.True(DeviceListener.Start(null));
                    Assert.True(DeviceListener.AddWait(IPhonePeer.ListenUdid, null, null).WaitDone(5000));
                    Assert.True(device.IsArrived);
                    peer.Unplug.Set();
                    for (int i = 0; i < 50 && device.IsArrived; i++)
                        Thread.Sleep(100);
                    Assert.Equal(new[] { true, false }, arrived);
                }
                finally
                {
                    DeviceListener.Stop();
                }
            }
        }
    }
}
