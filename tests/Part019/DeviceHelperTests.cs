using System;
using A;
using Xunit;
using ZALRELIN.Device.Interop;
using ZALRELIN.Serialization;

namespace Tests.Part019
{
    public class DeviceHelperTests
    {
        static NSDictionary Interface(int cls, int subClass, int protocol, int endpoints)
        {
            return new NSDictionary { { "bInterfaceClass", cls }, { "bInterfaceSubClass", subClass }, { "bInterfaceProtocol", protocol }, { "bNumEndpoints", endpoints } };
        }

        // A phone's USB interface is told by its class codes: adb and the iPhone's interface need
        // their one bulk pair, MTP and the vendor's own MTP form are portable devices.
        [Fact]
        public void InterfaceClassCodes_GiveThePhonesConnectionClass()
        {
            Func<NSDictionary, Guid> classOf = p => new DeviceHelper.USBInterfaceDescInfo(p).ClassGuid;
            Assert.Equal(DeviceClassGuids.AndroidUSBClassId, classOf(Interface(0xFF, 0x42, 1, 2)));
            Assert.Equal(Guid.Empty, classOf(Interface(0xFF, 0x42, 1, 3)));
            Assert.Equal(DeviceClassGuids.IOSUSBInterfaceId, classOf(Interface(0xFF, 0xFE, 2, 2)));
            Assert.Equal(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, classOf(Interface(6, 1, 1, 3)));
            Assert.Equal(DeviceClassGuids.GUID_DEVINTERCLASS_WPD, classOf(Interface(0xFF, 0xFF, 0, 3)));
            Assert.Equal(Guid.Empty, classOf(Interface(8, 6, 0x50, 2)));
        }

        // A device record without a port number takes its USB address for one; only "yes" (in any
        // case) marks it non-removable.
        [Fact]
        public void DeviceRecord_PortFallsBackToAddress_NonRemovableReadAsYes()
        {
            var record = new DeviceHelper.USB_DEVICE_NODE_INFO(null, "IOService:/usb@1", "phone",
                new NSDictionary { { "USB Address", 5 }, { "idVendor", 0x04E8 }, { "non-removable", "Yes" } });
            Assert.Equal(5, record.PortNum);
            Assert.Equal(0x04E8, record.idVendor);
            Assert.True(record.NonRemovable);

            record = new DeviceHelper.USB_DEVICE_NODE_INFO(null, "IOService:/usb@1", "phone",
                new NSDictionary { { "PortNum", 2 }, { "USB Address", 5 }, { "non-removable", "no" } });
            Assert.Equal(2, record.PortNum);
            Assert.False(record.NonRemovable);
        }

        [Fact]
        public void AndroidVendorName_IsLookedUpByVendorId()
        {
            Assert.Equal("Samsung", DeviceHelper.GetVendorName(0x04E8));
            Assert.Null(DeviceHelper.GetVendorName(0x05AC));
        }

        // The driver helper's programs run as a task that ends with the program and keeps its
        // exit code.
        [Fact]
        public void RunProgram_TaskKeepsExitCode()
        {
            var task = (ProcessRunTask)A.DriverInstallerUtils.InstallExeDriver(IntPtr.Zero, "/bin/sh", "-c \"exit 3\"");
            Assert.True(task.WaitDone(10000));
            Assert.Equal(3, task.ExitCode);
        }
    }
}
