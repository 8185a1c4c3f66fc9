using System.Reflection;
using System.Runtime.Serialization;
using IPhone;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part021
{
    [Collection("iPhone peer")]
    public class ConnectionTests
    {
        private readonly IPhonePeer peer;

        public ConnectionTests(IPhonePeer peer)
        {
            this.peer = peer;
        }

        // A reboot asks the phone's diagnostics service to restart it and waits until it has left.
        [Fact]
        public void APhoneRebootsThroughItsDiagnosticsServiceAndLeaves()
        {
            peer.Lockdown = null; // the stand-in's own answers: a restart makes the phone leave
            peer.Plug(IPhonePeerCollection.Udid, new NSDictionary());
            // The info and its USB node are read from the system by their constructors: made without them.
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = IPhonePeerCollection.Udid;
            typeof(USBDeviceBaseInfo).GetField("deviceNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(info, FormatterServices.GetUninitializedObject(typeof(DeviceNodeInfo)));
            try
            {
                using (IOSUSBConnection connection = new IOSUSBConnection(info))
                {
                    Assert.True(DeviceListener.Start(null));
                    Assert.True(DeviceListener.AddWait(IPhonePeerCollection.Udid, null, null).WaitDone(5000));
                    Assert.True(connection.Shutdown(DeviceShutdownKind.Reboot, null, null).WaitDone(20000));
                    Assert.False(connection.BaseDevice.IsArrived);
                }
            }
            finally
            {
                DeviceListener.Stop();
            }
        }
    }
}
