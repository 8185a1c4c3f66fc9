/*
 * Reports the version of a driver whose install failed, by reading the DriverVer entry of its INF
 * file through IniConfig. Init runs a chain of guards: the file exists, its extension is .inf in
 * any case, and the Version section has a non-empty DriverVer. It returns at the first guard that
 * fails, which leaves every version field at 0.
 */
using System;
using System.IO;
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class DeviceInstallFailInfo : CollectDataBase
    {
        public DeviceInstallFailInfo(IDeviceConnection device, string driverInfFilePath)
        {
            this.Init(driverInfFilePath);
        }
        
        public int Driver_Version_Code_Major { get; private set; }
        public int Driver_Version_Code_Minor { get; private set; }
        public int Driver_Version_Code_Revision { get; private set; }
        public int Driver_Version_Code_Build { get; private set; }
        public string Driver_Install_Command_Line { get; set; }

        private void Init(string driverInfFilePath)
        {
            if (!File.Exists(driverInfFilePath))
            {
                return;
            }
            FileInfo file = new FileInfo(driverInfFilePath);
            if (string.Compare(file.Extension, ".inf", true) != 0)
            {
                return;
            }
            IniConfig ini = new IniConfig(driverInfFilePath);
            string driverVer = ini.ReadValue("Version", "DriverVer", String.Empty);
            if (string.IsNullOrEmpty(driverVer))
            {
                return;
            }
            // DriverVer holds comma-separated parts, usually a date followed by a version number.
            // Empty parts are dropped by the split.
            string[] verList = driverVer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if ((verList == null) || (verList.Length <= 0))
            {
                return;
            }

            Version ver = null;
            foreach (string temp in verList)
            {
                try
                {
                    ver = new Version(temp);
                }
                catch
                {
                    ver = null;
                    continue;
                }
                break;
            }
            // If no part parses, the fields stay 0. A three-part version such as 6.1.2 leaves
            // Revision at -1, because System.Version marks missing components that way.
            if (ver != null)
            {
                this.Driver_Version_Code_Major = ver.Major;
                this.Driver_Version_Code_Minor = ver.Minor;
                this.Driver_Version_Code_Revision = ver.Revision;
                this.Driver_Version_Code_Build = ver.Build;
            }
        }
    }
}
