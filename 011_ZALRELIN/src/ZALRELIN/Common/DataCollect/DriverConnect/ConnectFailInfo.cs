/*
 * Takes a snapshot of the host and the device at the moment a connection fails, as collected data.
 * The constructor stores the connection and the stage code, then Init fills the public fields. The
 * OS fields are always filled. The connection and device fields are filled only when the
 * connection carries USB device info.
 */
using System;
using System.Reflection;
using System.Globalization;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class ConnectFailInfo : CollectDataBase
    {
        /// <summary>
        /// Read only by Init, so the constructor must assign it before calling Init.
        /// </summary>
        IDeviceConnection device;

        public ConnectFailInfo(IDeviceConnection device, string stageCode)
        {
            this.device = device;
            // The caller's stage code becomes the failure description.
            this.Failure_Description = stageCode;
            this.Init();
        }

        public string Connect_Type;
        public string Connect_Status;
        public string Driver_Install_State;
        public string Driver_Node_Status;
        public int User_OS_Type;
        public string OS_Name_String;
        public int OS_Version_Code_Major;
        public int OS_Version_Code_Minor;
        public int OS_Version_Code_Revision;
        public int OS_Version_Code_Build;
        public string OS_Language;
        public int OS_BITS;
        public int Device_VID;
        public int Device_PID;
        public string Deviece_ID;
        public string Device_Friend_Name;
        public string Failure_Description;
        public string Device_Platform;

        private void Init()
        {
            this.User_OS_Type = 1;          //Windows
            this.OS_Name_String = OSUtils.OSVersion.ToString();
            Version version = Environment.OSVersion.Version;
            this.OS_Version_Code_Major = version.Major;
            this.OS_Version_Code_Minor = version.Minor;
            this.OS_Version_Code_Revision = version.Revision;
            this.OS_Version_Code_Build = version.Build;
            this.OS_Language = CultureInfo.CurrentCulture.Name;
            // Maps the OSBits value to a bit count: X16 gives 16, X86 gives 32, X64 gives 64, and
            // any other value gives 0.
            this.OS_BITS = OSUtils.OSBits == OSBits.X16 ? 16 :
                                 (OSUtils.OSBits == OSBits.X86 ? 32 :
                                 (OSUtils.OSBits == OSBits.X64 ? 64 : 0));
            
            // With no connection, or when DeviceInfo is not IUSBDeviceBaseInfo, the connection and
            // device fields keep their defaults (null strings, zero ids), while the OS fields
            // above are still set.
            if (this.device != null)
            {
                IUSBDeviceBaseInfo deviceInfo = this.device.DeviceInfo as IUSBDeviceBaseInfo;
                if (deviceInfo != null)
                {
                    // Only ADB mode reports the expected interface's real status. Every other mode
                    // records Success, so a non-Success node status in a report always comes from
                    // an ADB connection.
                    DeviceNodeStatus nodeStatus = device.Mode == DeviceConnectionMode.ADB ?
                            deviceInfo.ExpectInterfaceStatus : DeviceNodeStatus.Success;
                    
                    this.Connect_Type = device.Mode.ToString();
                    this.Connect_Status = device.Status.ToString();
                    this.Driver_Install_State = deviceInfo.DriverInstallState.ToString();
                    this.Driver_Node_Status = nodeStatus.ToString();
                    this.Device_VID = deviceInfo.DeviceNode.VID;
                    this.Device_PID = deviceInfo.DeviceNode.PID;
                    this.Deviece_ID = deviceInfo.DeviceNode.Id;
                    this.Device_Friend_Name = deviceInfo.DeviceNode.WpdName;
                    this.Device_Platform = deviceInfo.OSPlatform.ToString();
                }
            }
        }
    }
}
