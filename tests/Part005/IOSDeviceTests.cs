using System;
using System.IO;
using System.Text;
using Tests.Part021;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part005
{
    /// <summary>
    /// The iPhone device on a connection to the peer phone (part 021's stand-in) that is ready
    /// once the daemon lists the phone (the USB connection's device nodes need the macOS USB
    /// registry).
    /// </summary>
    [Collection("iPhone peer")]
    public class IOSDeviceTests
    {
        private readonly IPhonePeer peer;

        public IOSDeviceTests(IPhonePeer peer)
        {
            this.peer = peer;
        }

        private class PeerConnection : DeviceConnection, IIOSDeviceConnection
        {
            public PeerConnection()
                : base(new DeviceBaseInfo("usb-peer", IPhonePeer.Udid, string.Empty, "Apple Inc.", "Apple", "iPhone", MobilePlatformID.iOS, string.Empty, string.Empty, false), DeviceConnectionMode.USB)
            {
                BaseDevice = new AMDevice(IPhonePeer.Udid);
            }
            public AMDevice BaseDevice { get; private set; }
            public override DeviceConnectPrepareStatus ConnectPrepareCheck() { return DeviceConnectPrepareStatus.Ok; }
            public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
            {
                return GetConnectTask(toStatus, wndOwner, options, completed, userState);
            }
            protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options) { return BaseDevice.IsArrived; }
        }

        private NSDictionary Lockdown(NSDictionary request)
        {
            switch (request.TryGetString("Request"))
            {
                case "StartSession":
                    return IPhonePeer.Dict("SessionID", "S1");
                case "StartService":
                    return IPhonePeer.Dict("Port", IPhonePeer.AfcPort);
                case "GetValue":
                    if (request.TryGetString("Key") == "SerialNumber")
                        return IPhonePeer.Dict("Value", "F2LXQ0001");
                    switch (request.TryGetString("Domain"))
                    {
                        case null:
                            return IPhonePeer.Dict("Value", IPhonePeer.Dict("DeviceName", "Peer's iPhone", "ProductType", "iPhone10,3",
                                "ProductVersion", "12.4", "DeviceClass", "iPhone"));
                        case "com.apple.disk_usage":
                            return IPhonePeer.Dict("Value", IPhonePeer.Dict("TotalDataCapacity", 64000000000L, "TotalDataAvailable", 20000000000L,
                                "TotalSystemCapacity", 4000000000L, "TotalSystemAvailable", 1000000000L));
                    }
                    return IPhonePeer.Dict("Value", new NSDictionary());
            }
            return null;
        }

        [Fact]
        public void ConnectsAndReadsInformationStorageAndFiles()
        {
            peer.Lockdown = Lockdown;
            lock (peer.Files)
                peer.Files["/DCIM/100APPLE/IMG_0001.JPG"] = Encoding.ASCII.GetBytes("jpeg");
            Assert.True(DeviceListener.PullDevices(null, null).WaitDone());
            IOSDevice device = new IOSDevice(new PeerConnection());

            Assert.True(device.Connect());
            Assert.Equal(DeviceConnectionStatus.Connected, device.Status);
            Assert.Equal("Peer's iPhone", device.DeviceInfo.DisplayName);
            Assert.Equal("12.4", device.DeviceInfo.OSVersion);
            Assert.Equal("F2LXQ0001", device.DeviceInfo.SerialNumber);

            Assert.True(device.StorageInfos.Load(null, null).WaitDone());
            Assert.Equal(64000000000L, device.StorageInfos.Card.Total);
            Assert.Equal(20000000000L, device.StorageInfos.Card.Available);
            Assert.True(device.IsStorageExists);

            using (Stream stream = device.FileManager.Open("/DCIM/100APPLE/IMG_0001.JPG", FileStreamAccess.Read, FileOptions.None))
                Assert.Equal("jpeg", new StreamReader(stream).ReadToEnd());
        }
    }
}
