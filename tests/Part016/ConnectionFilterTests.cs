using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Xunit;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Management;

namespace Tests.Part016
{
    public class ConnectionFilterTests
    {
        // A device node answering the properties the filter reads.
        private class Node : RealProxy
        {
            private readonly Dictionary<string, object> values;

            private Node(Dictionary<string, object> values)
                : base(typeof(IDeviceNodeInfo))
            {
                this.values = values;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                return new ReturnMessage(values[call.MethodName.Substring(4)], null, 0, call.LogicalCallContext, call);
            }

            public static IDeviceNodeInfo Of(int vid, int pid, int classId, DeviceNodeCapacility capacility, USBDeviceSpeed speed)
            {
                return (IDeviceNodeInfo)new Node(new Dictionary<string, object>
                {
                    { "VID", vid }, { "PID", pid }, { "ClassId", classId }, { "Capacility", capacility }, { "DeviceSpeed", speed },
                }).GetTransparentProxy();
            }
        }

        [Fact]
        public void AMobileDeviceHasIdsAPhoneClassIsRemovableAndHasASpeed()
        {
            Assert.True(ConnectionFilter.CheckIsMobileDevice(Node.Of(0x1234, 0x5678, 0xFF, DeviceNodeCapacility.Removable | DeviceNodeCapacility.Disableable, USBDeviceSpeed.HighSpeed)));
            Assert.False(ConnectionFilter.CheckIsMobileDevice(Node.Of(0x1234, 0x5678, 9, DeviceNodeCapacility.Removable, USBDeviceSpeed.HighSpeed)));
            Assert.False(ConnectionFilter.CheckIsMobileDevice(Node.Of(0x1234, 0x5678, 0, DeviceNodeCapacility.Disableable, USBDeviceSpeed.HighSpeed)));
            Assert.False(ConnectionFilter.CheckIsMobileDevice(Node.Of(0x1234, 0x5678, 0, DeviceNodeCapacility.Removable, USBDeviceSpeed.None)));
            Assert.False(ConnectionFilter.CheckIsMobileDevice(Node.Of(0, 0x5678, 0, DeviceNodeCapacility.Removable, USBDeviceSpeed.HighSpeed)));
        }

        [Fact]
        public void DevicesWithoutIdsAndVirtualMachineDevicesAreExcluded()
        {
            Assert.True(ConnectionFilter.IsExcludeUSBDevice(Node.Of(0, 0, 0, DeviceNodeCapacility.Removable, USBDeviceSpeed.HighSpeed)));
            Assert.True(ConnectionFilter.IsExcludeUSBDevice(Node.Of(0x0E0F, 3, 0, DeviceNodeCapacility.Removable, USBDeviceSpeed.HighSpeed)));
        }

        [Fact]
        public void APlatformIsSupportedOnlyWhenTheFilterAllowsAllItsFlags()
        {
            Assert.True(ConnectionFilter.IsSupportPlatform(MobilePlatformID.Android));
            Assert.True(ConnectionFilter.IsSupportPlatform(MobilePlatformID.iOS | MobilePlatformID.Symbian));
            Assert.False(ConnectionFilter.IsSupportPlatform(MobilePlatformID.Android | MobilePlatformID.BlackBerry));
            Assert.False(ConnectionFilter.IsSupportPlatform(MobilePlatformID.None));
        }

        // The Android list beside the program is read on every call; a vendor alone lists all its
        // products. The list of all platforms is read from the user's list only.
        [Fact]
        public void TheAndroidBlackListMatchesAVendorOrAVendorAndProduct()
        {
            string file = Path.Combine(BaseConfig.AppPath, "DCList.ini");
            File.WriteAllText(file, "[android]\nvid_12d1=1\nvid_04e8_pid_6860=1\n[all]\nvid_0fca=1\n");
            try
            {
                Assert.True(ConnectionFilter.CheckAndroidBlackList(0x12D1, 0x1052));
                Assert.True(ConnectionFilter.CheckAndroidBlackList(0x04E8, 0x6860));
                Assert.False(ConnectionFilter.CheckAndroidBlackList(0x04E8, 0x6861));
                Assert.False(ConnectionFilter.CheckBlackList(0x0FCA, 0x8004));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
