using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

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

        // A phone the daemon keeps a pair record of connects once its pairing is validated, and
        // shows its name and iOS version; a reboot asks its diagnostics service to restart it and
        // waits until it has left.
        [Fact]
        public void APairedPhoneConnectsAndReboots()
        {
            peer.Restarted.Reset();
            peer.Lockdown = r =>
            {
                switch (r.TryGetString("Request"))
                {
                    case "GetValue":
                        return IPhonePeer.Dict("Value", IPhonePeer.Dict("DeviceName", "Peer", "ProductType", "iPhone11,2", "ProductVersion", "12.4"));
                    case "StartService":
                        return IPhonePeer.Dict("Port", IPhonePeer.RelayPort);
                    case "Restart":
                        peer.Restarted.Set();
                        return IPhonePeer.Dict("Status", "Success");
                }
                return null;
            };
            // The info and its USB node are read from the system by their constructors: made without them.
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = IPhonePeer.Udid;
            typeof(USBDeviceBaseInfo).GetField("deviceNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(info, FormatterServices.GetUninitializedObject(typeof(DeviceNodeInfo)));
            try
            {
                using (IOSUSBConnection connection = new IOSUSBConnection(info))
                {
                    Assert.True(connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(20000));
                    Assert.Equal("Peer", info.FriendlyName);
                    Assert.Equal(new Version(12, 4), info.OSVersion);

                    Assert.True(connection.Shutdown(DeviceShutdownKind.Reboot, null, null).WaitDone(20000));
                    Assert.False(connection.BaseDevice.IsArrived);
                }
            }
            finally
            {
                peer.Restarted.Reset();
                DeviceListener.Stop();
                // the listener forgets its phones once its thread has ended
                for (int i = 0; i < 50 && DeviceListener.Devices.FindDevice(IPhonePeer.ListenUdid) != null; i++)
                    Thread.Sleep(100);
            }
        }
    }
}
