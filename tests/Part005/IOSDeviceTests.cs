using System.Reflection;
using System.Runtime.Serialization;
using System.IO;
using System.Text;
using System.Threading;
using Tests.Part021;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace Tests.Part005
{
    /// <summary>
    /// The iPhone device on its USB connection to the peer phone (part 021's stand-in).
    /// </summary>
    [Collection("iPhone peer")]
    public class IOSDeviceTests
    {
        private readonly IPhonePeer peer;

        public IOSDeviceTests(IPhonePeer peer)
        {
            this.peer = peer;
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
            // The info and its USB node are read from the system by their constructors: made without them.
            USBDeviceBaseInfo info = (USBDeviceBaseInfo)FormatterServices.GetUninitializedObject(typeof(USBDeviceBaseInfo));
            info.PSN = IPhonePeer.Udid;
            typeof(USBDeviceBaseInfo).GetField("deviceNode", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(info, FormatterServices.GetUninitializedObject(typeof(DeviceNodeInfo)));
            IOSDevice device = new IOSDevice(new IOSUSBConnection(info));
            try
            {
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
            finally
            {
                DeviceListener.Stop();
                // the listener forgets its phones once its thread has ended
                for (int i = 0; i < 50 && DeviceListener.Devices.FindDevice(IPhonePeer.ListenUdid) != null; i++)
                    Thread.Sleep(100);
            }
        }
    }
}
