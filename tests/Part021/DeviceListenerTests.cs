using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IPhone;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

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

        // The daemon tells its listener of a phone plugged in and out.
        [Fact]
        public void PluggedAndUnpluggedPhonesAreTold()
        {
            List<bool> arrived = new List<bool>();
            using (AMDevice device = new AMDevice(IPhonePeerCollection.ListenUdid))
            {
                device.Arrived += (s, e) => arrived.Add(e.IsArrived);
                Assert.False(device.IsArrived);
                try
                {
                    Assert.True(DeviceListener.Start(null));
                    peer.Plug(IPhonePeerCollection.ListenUdid, new NSDictionary());
                    Assert.True(DeviceListener.AddWait(IPhonePeerCollection.ListenUdid, null, null).WaitDone(5000));
                    Assert.True(device.IsArrived);
                    peer.Unplug(IPhonePeerCollection.ListenUdid);
                    for (int i = 0; i < 50 && device.IsArrived; i++)
                        Thread.Sleep(100);
                    Assert.Equal(new[] { true, false }, arrived);
                }
                finally
                {
                    peer.Unplug(IPhonePeerCollection.ListenUdid);
                    DeviceListener.Stop();
                }
            }
        }

        // The program's own service counts as started once it prints that it is ready; one that
        // ends without saying so failed to start.
        [Fact]
        public void TheServiceStartsWhenItTellsItIsReady()
        {
            string path = BaseConfig.Instance.Drivers.AppleServicePath;
            try
            {
                bool changed;
                Script(path, "echo starting; echo 'Init OK'; sleep 2");
                Assert.True(DeviceListener.StartMyAppleService(null, out changed));
                Assert.True(changed);
                Script(path, "echo 'Init ok, waiting'");
                Assert.False(DeviceListener.StartMyAppleService(null, out changed));
                Assert.False(changed);
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static void Script(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }
    }
}
