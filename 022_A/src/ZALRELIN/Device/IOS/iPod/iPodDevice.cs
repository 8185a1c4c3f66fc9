/*
 * Represents one USB-attached iPod as an IDevice, working out its drive, model family, serial
 * number and unique id, and exposing disk and media statistics. Connect drives the setup:
 * GetiPodDevInfo reads the model, finds and prepares the iPod drive through GetiPodDevPath, and
 * for Nano 5th generation may regenerate the ExtendedSysInfoXml plist before SetUUID builds the
 * id. LoadInfo later reads OS version, language and rotation from that plist, and the lazy
 * properties call it when a cached value is empty. Most cached fields are filled by these steps in
 * that order, and DeviceName, SetValue and the non-Nano MediaDB rely on the MediaDB that Connect
 * creates.
 */
using System;
using System.IO;
using System.Text;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS.iPod;
using ZALRELIN.Serialization;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.iPod
{
    /// <summary>
    /// Caches identity, paths, sizes and media counts for one device; nothing is refreshed after
    /// Connect has set devicePath, except disk sizes when the disk usage domain is queried.
    /// </summary>
    internal class iPodDevice : IDevice, IDisposable
    {
        /// <summary>
        /// Values are the FamilyID numbers written to and read back from the plist's FamilyID key;
        /// GetiPodDevInfo checks Nano 5 to Nano 7 as the numeric range 16 to 18, so those three
        /// values must stay consecutive.
        /// </summary>
        public enum IPodFamily
        {
            Unknown = 0,
            iPod_Gen1_Gen2 = 1,
            iPod_Gen3 = 2,
            iPod_Mini = 3,
            iPod_Gen4 = 4,
            iPod_Gen4_2 = 5,
            iPod_Gen5_Video = 6,
            iPod_Nano_Gen1 = 7,
            iPod_Nano_Gen2 = 9,
            iPod_Classic = 11,
            iPod_Nano_Gen3 = 12,
            iPod_Nano_Gen4 = 15,
            iPod_Nano_Gen5 = 16,
            iPod_Nano_Gen6 = 17,
            iPod_Nano_Gen7 = 18,
            #region Shuffle
            iPod_Shuffle_Gen1 = 128,
            iPod_Shuffle_Gen2 = 130,
            iPod_Shuffle_Gen3 = 132,
            iPod_Shuffle_Gen4 = 133,
            #endregion
            #region iVices
            IPhone_ITouch = 2000,
            IPhone_ITouch2 = 2001,
            IPhone_ITouch3 = 2002,
            IPhone_ITouch4 = 2003,
            #endregion
        }

        #region Properties
        /// <summary>
        /// 设备IMEI码
        /// </summary>
        public string IMEI
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// iPod 设备编号
        /// </summary>
        private int _familyId;
        /// <summary>
        /// Zero means Unknown; it is set from the model string in ReadDeviceInfo or
        /// CreateiPodConfig, and LoadInfo only reads it from the plist while it is still zero.
        /// </summary>
        public int FamilyId
        {
            get
            {
                return _familyId;
            }
        }

        /// <summary>
        /// Starts as the USB serial (PSN) and is filled from the plist's FireWireGUID only where it
        /// is still empty; SetUUID builds udid from it.
        /// </summary>
        public string _firewireId = null;

        /// <summary>
        /// Lowercase id returned by UDID; for Nano 5th generation it combines the FireWire id with
        /// the hex-encoded serial number, otherwise it equals the FireWire id.
        /// </summary>
        private string udid = null;

        /// <summary>
        /// Only read from the plist, or produced through the repair helper; an empty value on a
        /// Nano 5th generation blocks SetUUID and switches BDeployConfig off.
        /// </summary>
        private string serialNumber;

        /// <summary>
        /// Stays null until LoadInfo runs; LoadInfo sets 1.0 when the plist has no VisibleBuildID
        /// and 1.1 when there is no plist.
        /// </summary>
        private System.Version osVersion = null;

        private string productType = null;

        /// <summary>
        /// Chosen and cached by the MediaDB property: a NanoMediaDB for Nano 5 to 7, otherwise the
        /// db created in Connect.
        /// </summary>
        private IMediaDB mediaDB = null;

        private IFileSystem fileSystem = null;

        private string deviceName = null;

        private string devicePath = null;

        /// <summary>
        /// Free, used and total bytes from GetiPodDiskSize; used is total minus free.
        /// </summary>
        private long m_lFreeSpace = 0;

        private long m_lUseSpace = 0;

        private long m_lTotalSpace = 0;

        /// <summary>
        /// Counts and sizes from Connect's media queries, reported through DataStatistics.
        /// </summary>
        private int m_nMusicCount = 0;

        private long m_lMusicSize = 0;

        private int m_nMovieCount = 0;

        private long m_lMovieSize = 0;

        private string m_strMiniTunesVer = null;

        private string m_strLanguage = null;

        private bool m_bRotation = false;

        /// <summary>
        /// Base USB info handed to the constructor and used later by Connect and DisConnect.
        /// </summary>
        private IUSBDeviceBaseInfo devInfo = null;

        /// <summary>
        /// iPod DAAP 主机散列方式
        /// </summary>
        public int m_nHashType = 0;

        /// <summary>
        /// Lock taken by BeginCopyValue and released by EndCopyValue.
        /// </summary>
        object syncRoot = new object();

        /// <summary>
        /// Created by Connect; DeviceName, SetValue and the non-Nano MediaDB path use it, so they
        /// need a successful Connect first.
        /// </summary>
        MediaDB db = null;

        /// <summary>
        /// Switched to false by GetiPodDevPath when a Nano 5th generation plist gives no serial
        /// number, which makes GetiPodDevInfo write a new plist through CreateiPodConfig.
        /// </summary>
        private bool BDeployConfig = true;

        /// <summary>
        /// When false, the mounted drive letter is ignored and GetiPodDevPath scans removable
        /// drives instead.
        /// </summary>
        private bool IsDiskReadyOk = true;
        #endregion

        #region Interface Methods
        protected void Log(string line, LogLevel level)
        {
            Loger.WriteLine(line, level);
        }

        /// <summary>
        /// Only stores the inputs; no drive or file access happens until Connect.
        /// </summary>
        public iPodDevice(IUSBDeviceBaseInfo deviceInfo, bool bDiskReady)
        {
            this.devInfo = deviceInfo;
            IsDiskReadyOk = bDiskReady;
            m_bRotation = false;
        }

        /// <summary>
        /// Sets the family id first because GetiPodDevPath uses it to decide whether to read the
        /// Nano 5th generation serial number; udid starts as the lowercase PSN.
        /// </summary>
        private void ReadDeviceInfo(IUSBDeviceBaseInfo deviceInfo)
        {
            Log("Start ReadDeviceInfo", LogLevel.Record);
            // Also sets m_nHashType as a side effect of the model match.
            this._familyId = GetFamilyID(deviceInfo.Model);
            this._firewireId = deviceInfo.PSN;
            this.productType = deviceInfo.Model;
            string modelFileName = deviceInfo.Model.Trim().ToLower().Replace(" ", string.Empty);
            this.udid = _firewireId.ToLower();
            Log("End ReadDeviceInfo", LogLevel.Record);
        }

        /// <summary>
        /// Example: a 8,000 byte total with 3,000 bytes available gives a used size of 5,000;
        /// AvailableFreeSpace is the space open to the current user.
        /// </summary>
        private void GetiPodDiskSize()
        {
            DriveInfo di = new DriveInfo(devicePath);
            this.m_lFreeSpace = di.AvailableFreeSpace;
            this.m_lTotalSpace = di.TotalSize;
            this.m_lUseSpace = this.m_lTotalSpace - this.m_lFreeSpace;
        }

        /// <summary>
        /// Runs the whole identification sequence; every exception is logged and swallowed, so the
        /// caller detects failure only through an empty devicePath.
        /// </summary>
        private void GetiPodDevInfo(IUSBDeviceBaseInfo deviceInfo)
        {
            try
            {
                string strDriveName = string.Empty;
                // The first mounted drive's root is used only when the disk was reported ready;
                // otherwise an empty name makes GetiPodDevPath search all removable drives.
                if (deviceInfo.DeviceNode.MountDrives.Length > 0 && IsDiskReadyOk)
                {
                    strDriveName = deviceInfo.DeviceNode.MountDrives[0].RootDirectory.Name;
                }
                // Must precede GetiPodDevPath, which reads _familyId and compares against
                // _firewireId.
                ReadDeviceInfo(deviceInfo);

                Log(string.Format("IPOD-> iPodDevice GetiPodDevInfo in deviceInfo.Model = {0} GetiPodDevPath", deviceInfo.Model), LogLevel.Debug);
                // Also reads the Nano 5th generation serial, may set BDeployConfig to false and
                // creates the iPod_Control folder tree.
                devicePath = GetiPodDevPath(strDriveName, deviceInfo.PSN);
                if (string.IsNullOrEmpty(devicePath))
                {
                    Log("IPOD-> iPodDevice GetiPodDevInfo GetiPodDevPath is null", LogLevel.Warn);
                    return;
                }
                try
                {
                    GetiPodDiskSize();
                    // For Nano 5, 6 and 7 (family 16 to 18) the iTunes Library.itlp folder is
                    // created if missing; a failure here or in the size query is only logged.
                    if (_familyId >= (int)IPodFamily.iPod_Nano_Gen5
                        && _familyId <= (int)IPodFamily.iPod_Nano_Gen7)
                    {
                        string itunePath = Path.Combine(devicePath,
                            @"iPod_Control\iTunes\iTunes Library.itlp");
                        if (!Directory.Exists(itunePath))
                        {
                            Directory.CreateDirectory(itunePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("IPOD-> iPodDevice Get DriveInfo failed: " + devicePath, ex);
                }
                Log(string.Format("IPOD-> iPodDevice GetiPodDevInfo [devicePath = {0}] GetiPodDevPath end",
                    devicePath), LogLevel.Debug);

                // First repair attempt: the external helper regenerates ExtendedSysInfoXml for a
                // Nano 5th generation whose serial is still unknown.
                if (string.IsNullOrEmpty(this.serialNumber)
                    && this._familyId == (int)IPodFamily.iPod_Nano_Gen5)
                {
                    CreateiPodConfigByPodHelper(devicePath, productType);
                }
                // BDeployConfig is false only after GetiPodDevPath found no serial, so the plist
                // is then rebuilt from the USB info.
                if (!BDeployConfig)
                {
                    CreateiPodConfig(deviceInfo, devicePath);
                }

                // Reads the serial once more from the possibly rewritten plist; if it is still
                // empty the method returns before SetUUID, leaving udid as the lowercase PSN.
                if (this._familyId == (int)IPodFamily.iPod_Nano_Gen5
                    && string.IsNullOrEmpty(this.serialNumber))
                {
                    string configpath = Path.Combine(devicePath, @"iPod_Control\Device\ExtendedSysInfoXml");
                    this.serialNumber = GetiPodPropertieValue(configpath, "SerialNumber", "string");
                    if (string.IsNullOrEmpty(this.serialNumber))
                    {
                        Log(string.Format("IPOD-> iPodDevice {0} get serialNumber failed, can not sync media, please run by administrator",
                           this.productType), LogLevel.Record);
                        return;
                    }
                }
                // Runs only once the Nano 5th generation serial is known or the device is of
                // another family.
                SetUUID();
            }
            catch (Exception err)
            {
                Loger.WriteLine("IPOD-> iPodDevice GetiPodDevInfo(IUSBDeviceBaseInfo deviceInfo) except:", err);
            }
        }

        /// <summary>
        /// 重新搜索
        /// </summary>
        /// <param name="deviceHandle">设备句柄</param>
        public void Reload(IntPtr deviceHandle)
        {

        }

        /// <summary>
        /// Builds the device id from the FireWire id, adding the serial number as uppercase hex for
        /// Nano 5th generation only.
        /// </summary>
        private void SetUUID()
        {
            if (this._familyId == (int)IPodFamily.iPod_Nano_Gen5)
            {
                if (!string.IsNullOrEmpty(this.serialNumber))
                {
                    // Each serial character becomes two hex digits; a 16-character FireWire id and
                    // an 11-character serial give 16 + 22 = 38 characters.
                    this.udid = this._firewireId + BitConverter.ToString(System.Text.Encoding.ASCII.GetBytes(this.serialNumber)).Replace("-", string.Empty);
                    // One "00" pair is appended when the result is shorter than 40, so the
                    // 38-character example becomes 40.
                    if (this.udid.Length < 40)
                    {
                        this.udid = this.udid + "00";
                    }
                }
                else
                {
                    Log("IPOD device serialNumber is null", LogLevel.Record);
                }
            }
            else
            {
                this.udid = this._firewireId;
            }
            // The id is lowercased in every branch, so stored ids are lowercase.
            this.udid = this.udid.ToLower();
        }

        /// <summary>
        /// Maps a model string to a family id and sets m_nHashType: 0 for Shuffle and Video, 1 for
        /// Nano 1 to 5 and Classic, 3 for Nano 6 and 7; Gen1 to Gen4 and Mini leave m_nHashType
        /// unchanged.
        /// </summary>
        private int GetFamilyID(string productModel)
        {
            int nFamilyID = 0;
            // Trimmed, lowercased and without spaces, so "iPod Nano 5" becomes "ipodnano5" and
            // matches the "nano5" branch, giving 16.
            string modelFileName = productModel.Trim().ToLower().Replace(" ", string.Empty);
            // The first match wins, so order matters: "gen4_2" is tested before "gen4" because any
            // string with "gen4_2" also contains "gen4"; no match returns 0 (Unknown).
            if (modelFileName.Contains("shuffle4"))
            {
                nFamilyID = (int)IPodFamily.iPod_Shuffle_Gen4;
                m_nHashType = 0;
            }
            else if (modelFileName.Contains("shuffle3"))
            {
                nFamilyID = (int)IPodFamily.iPod_Shuffle_Gen3;
                m_nHashType = 0;
            }
            else if (modelFileName.Contains("shuffle2"))
            {
                nFamilyID = (int)IPodFamily.iPod_Shuffle_Gen2;
                m_nHashType = 0;
            }
            else if (modelFileName.Contains("shuffle1"))
            {
                nFamilyID = (int)IPodFamily.iPod_Shuffle_Gen1;
                m_nHashType = 0;
            }
            else if (modelFileName.Contains("nano7"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen7;
                m_nHashType = 3;
            }
            else if (modelFileName.Contains("nano6"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen6;
                m_nHashType = 3;
            }
            else if (modelFileName.Contains("nano5"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen5;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("nano4"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen4;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("nano3"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen3;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("nano2"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen2;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("nano1"))
            {
                nFamilyID = (int)IPodFamily.iPod_Nano_Gen1;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("classic"))
            {
                nFamilyID = (int)IPodFamily.iPod_Classic;
                m_nHashType = 1;
            }
            else if (modelFileName.Contains("video"))
            {
                nFamilyID = (int)IPodFamily.iPod_Gen5_Video;
                m_nHashType = 0;
            }
            else if (modelFileName.Contains("gen4_2"))
            {
                nFamilyID = (int)IPodFamily.iPod_Gen4_2;
            }
            else if (modelFileName.Contains("gen4"))
            {
                nFamilyID = (int)IPodFamily.iPod_Gen4;
            }
            else if (modelFileName.Contains("gen3"))
            {
                nFamilyID = (int)IPodFamily.iPod_Gen3;
            }
            else if (modelFileName.Contains("gen1"))
            {
                nFamilyID = (int)IPodFamily.iPod_Gen1_Gen2;
            }
            else if (modelFileName.Contains("mini"))
            {
                nFamilyID = (int)IPodFamily.iPod_Mini;
            }
            return nFamilyID;
        }

        /// <summary>
        /// Maps a family id back to a product name and sets the hash type in the same way
        /// GetFamilyID does; Unknown and ids without a case leave both fields unchanged.
        /// </summary>
        private void GetDevProductType(int familyid)
        {
            switch (familyid)
            {
                case (int)IPodFamily.Unknown:
                    break;
                case (int)IPodFamily.iPod_Gen1_Gen2:
                    this.productType = "iPod_Gen1";
                    break;
                case (int)IPodFamily.iPod_Gen3:
                    this.productType = "iPod_Gen3";
                    break;
                case (int)IPodFamily.iPod_Mini:
                    this.productType = "iPod_Mini";
                    break;
                case (int)IPodFamily.iPod_Gen4:
                    this.productType = "iPod_Gen4";
                    break;
                case (int)IPodFamily.iPod_Gen4_2:
                    this.productType = "iPod_Gen4_2";
                    break;
                case (int)IPodFamily.iPod_Gen5_Video:
                    this.productType = "iPod_Video";
                    m_nHashType = 0;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen1:
                    this.productType = "iPod_Nano1";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen2:
                    this.productType = "iPod_Nano2";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Classic:
                    this.productType = "iPod_Classic";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen3:
                    this.productType = "iPod_Nano3";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen4:
                    this.productType = "iPod_Nano4";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen5:
                    this.productType = "iPod_Nano5";
                    this.m_nHashType = 1;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen6:
                    this.productType = "iPod_Nano6";
                    this.m_nHashType = 3;
                    break;
                case (int)IPodFamily.iPod_Nano_Gen7:
                    this.productType = "iPod_Nano7";
                    this.m_nHashType = 3;
                    break;
                case (int)IPodFamily.iPod_Shuffle_Gen1:
                    this.productType = "iPod_Shuffle1";
                    this.m_nHashType = 0;
                    break;
                case (int)IPodFamily.iPod_Shuffle_Gen2:
                    this.productType = "iPod_Shuffle2";
                    this.m_nHashType = 0;
                    break;
                case (int)IPodFamily.iPod_Shuffle_Gen3:
                    this.productType = "iPod_Shuffle3";
                    this.m_nHashType = 0;
                    break;
                case (int)IPodFamily.iPod_Shuffle_Gen4:
                    this.productType = "iPod_Shuffle4";
                    this.m_nHashType = 0;
                    break;
                // Ids 129 and 131 fall between the Shuffle values and set nothing.
                case 129:
                    break;
                case 131:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Returns the iPod root such as a drive root, or an empty string when no drive is found or
        /// an exception is caught.
        /// </summary>
        private string GetiPodDevPath(string ipodVolume, string strPSN)
        {
            string iPodDevPath = string.Empty;

            try
            {
                Log("IPOD-> ipodDevice GetiPodDevPath In", LogLevel.Debug);

                DriveInfo[] drives = DriveInfo.GetDrives();
                if (drives != null && drives.Length > 0)
                {
                    Log("IPOD-> ipodDevice GetDrives Count: " + drives.Length, LogLevel.Record);
                }

                // An empty name or the system drive C:\ counts as no usable volume, so every ready
                // removable drive is probed.
                if (string.IsNullOrEmpty(ipodVolume) || ipodVolume.ToLower().Equals(@"c:\"))
                {
                    //1.全搜
                    string firstdir = string.Empty;
                    // firstdir is overwritten on each ready removable drive, so after the loop it
                    // holds the last such drive examined.
                    foreach (DriveInfo driveName in drives)
                    {
                        if (driveName.IsReady && driveName.DriveType == DriveType.Removable)
                        {
                            firstdir = driveName.Name;
                            bool result = ConfirmiPodDevpath(driveName.Name, strPSN);
                            if (result)
                            {
                                iPodDevPath = driveName.Name;
                                break;
                            }
                        }
                    }

                    // When no drive passes ConfirmiPodDevpath, the last ready removable drive seen
                    // is used anyway; with no removable drives the path stays empty.
                    if (string.IsNullOrEmpty(iPodDevPath))
                    {
                        iPodDevPath = firstdir;
                        Log("IPOD-> ipodDevice devpath is empty, use first find", LogLevel.Record);
                    }
                }
                else
                {
                    // 2.指定路径
                    iPodDevPath = ipodVolume;
                }

                if (!string.IsNullOrEmpty(iPodDevPath))
                {
                    string fullName = Path.Combine(iPodDevPath, @"ipod_control\Device\ExtendedSysInfoXml");
                    // For Nano 5th generation the serial is read here, and an empty result
                    // switches BDeployConfig off so GetiPodDevInfo rebuilds the plist.
                    if (this._familyId == (int)IPodFamily.iPod_Nano_Gen5)
                    {
                        this.serialNumber = GetiPodPropertieValue(fullName, "SerialNumber", "string");
                        if(string.IsNullOrEmpty(this.serialNumber))
                        {
                            this.BDeployConfig = false;
                        }
                    }
                    // Fills the FireWire id from the plist only when the USB info gave none.
                    if (string.IsNullOrEmpty(this._firewireId))
                    {
                        this._firewireId = GetiPodPropertieValue(fullName, "FireWireGUID", "string");
                    }

                    // Makes sure the standard iPod_Control folders exist before any config or
                    // media access.
                    CreateiPodConfigDir(iPodDevPath);

                }

                Log("IPOD-> ipodDevice GetiPodDevPath End, Devpath is: " + iPodDevPath, LogLevel.Record);
            }
            catch (Exception err)
            {
                Loger.Write("IPOD-> ipodDevice GetiPodDevPath failed: ", err);
            }

            return iPodDevPath;
        }

        /// <summary>
        /// A drive passes when it has an ipod_control folder and, if a FireWire id is known, that
        /// id contains the PSN, compared case-insensitively.
        /// </summary>
        private bool ConfirmiPodDevpath(string driveName, string strPSN)
        {
            bool ret = false;
            string configpath = Path.Combine(driveName, @"ipod_control");
            try
            {
                if (Directory.Exists(configpath))
                {
                    ret = true;

                    string fullName = Path.Combine(driveName, @"ipod_control\Device\ExtendedSysInfoXml");

                    if (string.IsNullOrEmpty(this._firewireId))
                    {
                        this._firewireId = GetiPodPropertieValue(fullName, "FireWireGUID", "string");
                    }

                    // When _firewireId was empty it is filled from the first probed drive's plist,
                    // so later drives are compared against that id; any exception, such as a null
                    // PSN, yields false.
                    if (!string.IsNullOrEmpty(this._firewireId)
                        && (!this._firewireId.ToLower().Contains(strPSN.ToLower())))
                    {
                        ret = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                Loger.WriteLine("ConfirmiPodDevpath failed: " + driveName, ex);
            }

            return ret;
        }

        /// <summary>
        /// Creates iTunes, Artwork, Device and Music under iPod_Control, then music subfolders F00
        /// to F49; existing folders are left alone.
        /// </summary>
        private void CreateiPodConfigDir(string driveName)
        {
            string itunepath = Path.Combine(driveName, @"iPod_Control\iTunes");
            if (!Directory.Exists(itunepath))
            {
                Directory.CreateDirectory(itunepath);
            }

            string Artpath = Path.Combine(driveName, @"iPod_Control\Artwork");
            if (!Directory.Exists(Artpath))
            {
                Directory.CreateDirectory(Artpath);
            }

            string devpath = Path.Combine(driveName, @"iPod_Control\Device");
            if (!Directory.Exists(devpath))
            {
                Directory.CreateDirectory(devpath);
            }

            string musicPath = Path.Combine(driveName, @"iPod_Control\Music");
            if (!Directory.Exists(musicPath))
            {
                Directory.CreateDirectory(musicPath);
            }


            // "F{0:00}" pads to two digits, so i = 7 gives F07; 50 folders are made in all.
            int i = 0;
            for (i = 0; i < 50; i++)
            {
                string f = string.Format(@"F{0:00}", i);
                string fPath = Path.Combine(musicPath, f);
                if (!Directory.Exists(fPath))
                {
                    Directory.CreateDirectory(fPath);
                }
            }
        }

        /// <summary>
        /// Acts only when the product type contains "nano5"; for other models nothing is read or
        /// run.
        /// </summary>
        private void CreateiPodConfigByPodHelper(string driveName, string producttype)
        {
            try
            {

                string path = Path.Combine(driveName, @"iPod_Control\Device\ExtendedSysInfoXml");
                bool blshuffleorNano7 = false;
                string osVersion = string.Empty;

                string modelFileName = producttype.Trim().ToLower().Replace(" ", string.Empty);

                // Only Nano 5th generation sets this flag, despite the Shuffle and Nano7 wording
                // of its name.
                if(modelFileName.Contains("nano5"))
                {
                    blshuffleorNano7 = true;
                }

                if (File.Exists(path))
                {
                    //先判断是否创建失败
                    if (blshuffleorNano7)
                    {
                        this.serialNumber = GetiPodPropertieValue(path, "SerialNumber", "string");
                        // A plist without a serial number is deleted so that the helper below
                        // writes a fresh one.
                        if (string.IsNullOrEmpty(this.serialNumber))
                        {
                            try
                            {
                                File.Delete(path);
                            }
                            catch (Exception err)
                            {
                                Loger.WriteLine("CreateiPodConfigByPodHelper Delete ExtendedSysInfoXml failed: ", err);
                            }
                        }
                    }
                }

                // Runs the external iPodFileRepair.exe tool against devicePath and rereads the
                // serial after each run.
                if (blshuffleorNano7 && string.IsNullOrEmpty(this.serialNumber))
                {
                    int nCount = 0;
                    while (string.IsNullOrEmpty(this.serialNumber))
                    {
                        string helperPath = Path.Combine(BaseConfig.AppPath, "iPodFileRepair.exe");

                        string drivePath = string.Format("DriveStr={0}", devicePath);

                        IAsyncTask result = ZALRELIN.Device.Interop.DriverInstallerUtils.CreateIpodConfig(drivePath, helperPath);
                        result.WaitDone(5000);

                        if (File.Exists(path))
                        {
                            if (blshuffleorNano7)
                            {
                                this.serialNumber = GetiPodPropertieValue(path, "SerialNumber", "string");
                            }
                        }

                        // The check follows each attempt, so runs happen at nCount 0, 1 and 2: at
                        // most three attempts with two one-second pauses, fewer once a serial is
                        // read.
                        if (nCount > 1)
                        {
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);

                        nCount++;
                    }
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("CreateiPodConfigByPodHelper failed: ", err);
            }
        }

        /// <summary>
        /// 创建写本文件
        /// </summary>
        private void CreateiPodConfig(IUSBDeviceBaseInfo deviceInfo, string strDevPath)
        {
            // Writes a minimal ExtendedSysInfoXml plist from the USB info when none can be used.
            Log("IPOD-> ipodDevice CreateiPodConfig", LogLevel.Debug);
            string strConfigPath = string.Empty;

            string strDevLoc = string.Empty;
            //Ipod_Control\Device
            strDevLoc = PathUtils.Combine(strDevPath, "ipod_control", "Device");
            strConfigPath = Path.Combine(strDevLoc, "ExtendedSysInfoXml");

            // An existing plist is kept whenever a FireWire id is already known.
            if (File.Exists(strConfigPath) && !string.IsNullOrEmpty(this._firewireId))
            {
                return;
            }
            if (!Directory.Exists(strDevLoc))
            {
                Log(string.Format("IPOD-> ipodDevice CreateiPodConfig [{0}] not Exists and Create", strDevLoc), LogLevel.Debug);
                Directory.CreateDirectory(strDevLoc);
            }

            // Family, FireWire id and udid are recomputed from the USB info, since the plist being
            // replaced cannot supply them.
            this._familyId = GetFamilyID(deviceInfo.Model);
            this._firewireId = deviceInfo.PSN;
            string modelFileName = deviceInfo.Model.Trim().ToLower().Replace(" ", string.Empty);
            
            SetUUID();

            // Nested power dictionary stored under PowerInformation: FireWire false, USB true,
            // WillFlash true.
            NSDictionary obj0 = new NSDictionary();
            obj0.Add("FireWire", false);
            obj0.Add("USB", true);
            obj0.Add("WillFlash", true);

            NSDictionary objRoot = new NSDictionary();
            objRoot.Add("ConnectedBus", "USB");
            objRoot.Add("FamilyID", this._familyId);
            objRoot.Add("FireWireGUID", this._firewireId);

            if (!string.IsNullOrEmpty(this.serialNumber))
            {
                objRoot.Add("SerialNumber", this.serialNumber);
            }

            // SerialNumber is added above only when known, so a plist written here for a Nano 5th
            // generation may still lack it.
            objRoot.Add("UpdateMethod", 3);
            objRoot.Add("PowerInformation", obj0);
            objRoot.Add("VolumeFormat", "FAT32");
            objRoot.Add("iTunesUSupported", true);

            //生成一个property list
            NSPropertyList objplist = new NSPropertyList(objRoot);
            //写成文件，你也可以选择Xml和Binary格式
            objplist.Save(strConfigPath, NSPropertyListFormat.Xml);
        }

        /// <summary>
        /// Returns the text between &lt;type&gt; and &lt;/type&gt; after
        /// &lt;key&gt;name&lt;/key&gt;, or an empty string when the file, key or value is missing
        /// or parsing fails.
        /// </summary>
        private string GetiPodPropertieValue(string configpath, string propertieName, string propertietype)
        {
            string provalue = string.Empty;
            string strContent = string.Empty;

            if (File.Exists(configpath))
            {
                //读取ExtendedSysInfoXml文件
                FileStream fs = null;
                try
                {
                    // The whole file is read into memory and decoded as UTF-8; the stream is
                    // closed in finally even when reading fails.
                    fs = new FileStream(configpath, FileMode.Open);
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    strContent = Encoding.UTF8.GetString(bytes);
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }

                if (!string.IsNullOrEmpty(strContent))
                {
                    try
                    {
                        //去掉 Ipod plist文件头，精确查找需要的属性
                        string key = string.Format("<key>{0}</key>", propertieName);
                        string vaulestart = string.Format("<{0}>", propertietype);
                        string vauleend = string.Format("</{0}>", propertietype);

                        string[] objRoot;
                        // Splitting on the key and "</plist>" makes element 1 the text after the
                        // key, e.g. "<dict><key>Language</key><string>en</string></dict></plist>"
                        // gives "<string>en</string></dict>".
                        this.GetRootKey(strContent, key, "</plist>", out objRoot);
                        // Fewer than two parts means the key was not found.
                        if (objRoot.Length >= 2)
                        {
                            provalue = this.GetChildKey(objRoot[1], vaulestart, vauleend);
                        }
                    }
                    catch (Exception err)
                    {
                        Loger.WriteLine("GetiPodPropertieValue failed: " + propertieName, err);
                        provalue = string.Empty;
                    }
                }

            }
            return provalue;
        }

        /// <summary>
        /// Returns the text between the first startkey and the following endkey; in the example
        /// above, "&lt;string&gt;" and "&lt;/string&gt;" give "en".
        /// </summary>
        private string GetChildKey(string strcontent, string startkey, string endkey)
        {
            string value = string.Empty;
            try
            {
                // Line breaks and all spaces are removed before searching, so returned values
                // never contain spaces.
                strcontent = strcontent.Replace("\r\n", string.Empty);
                strcontent = strcontent.Replace(" ", string.Empty);
                int startindex = strcontent.IndexOf(startkey);
                if (startindex >= 0)
                {
                    string endstr = strcontent.Substring(startindex);
                    // If endkey is missing, IndexOf gives -1, the length turns negative and
                    // Substring throws, which the catch turns into an empty string.
                    int endindex = startindex + endstr.IndexOf(endkey);
                    int Len = endindex - startindex - startkey.Length;
                    // A start tag at the very end of the content yields an empty value.
                    if ((startindex + startkey.Length) >= strcontent.Length)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = strcontent.Substring(startindex + startkey.Length, Len);
                    }
                }
            }
            catch (Exception)
            {
                value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Removes line breaks and spaces, then splits on both markers and drops empty pieces; on
        /// an exception strRoot is null.
        /// </summary>
        private void GetRootKey(string strcontent, string startkey, string endkey, out string[] strRoot)
        {
            try
            {
                // Both markers split the text, so the piece before the key comes first and the
                // key's value region second.
                string[] splitter = new string[] { startkey, endkey };
                strcontent = strcontent.Replace("\r\n", string.Empty);
                strcontent = strcontent.Replace(" ", string.Empty);
                strRoot = strcontent.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception)
            {
                strRoot = null;
                Log("GetRootKey failed: " + strcontent, LogLevel.Record);
            }
        }

        /// <summary>
        /// 连接设备
        /// </summary>
        /// <returns>是否成功</returns>
        public bool Connect()
        {
            // Only the first call that finds a device path does the setup; later calls return true
            // without rereading anything.
            Log("IPOD-> iPodeDevice Connect In", LogLevel.Debug);
            // Fails when no drive was found or the drive lacks an ipod_control\iTunes folder; no
            // MediaDB is created in either case.
            if (string.IsNullOrEmpty(this.devicePath))
            {
                GetiPodDevInfo(devInfo);
                if (string.IsNullOrEmpty(this.devicePath))
                {
                    Log("IPOD-> iPodeDevice Connect Fail : devicepath is null", LogLevel.Debug);
                    return false;
                }
                string ipodConfigDir = PathUtils.Combine(this.devicePath, "ipod_control", "iTunes");
                if (!Directory.Exists(ipodConfigDir))
                {
                    Log(string.Format("IPOD-> iPodeDevice Connect Fail : Dir [{0}] not Exists", ipodConfigDir), LogLevel.Debug);
                    return false;
                }
                // From here on DeviceName, SetValue and the non-Nano MediaDB can be used.
                db = new MediaDB(this);
                bool result = false;
                m_lMusicSize = 0;
                m_lMovieSize = 0;
                // Sizes and the movie count are queried only when the music count succeeds;
                // otherwise both sizes stay 0.
                result = db.GetMediaCount(out m_nMusicCount, MediaDBCategoryType.Music);
                if (result)
                {
                    db.GetSize(out m_lMusicSize, MediaDBCategoryType.Music);
                    db.GetMediaCount(out m_nMovieCount, MediaDBCategoryType.Movie);
                    db.GetSize(out m_lMovieSize, MediaDBCategoryType.Movie);
                }

                Log(string.Format("IPOD-> iPodeDevice Connect OK : m_nMusicCount= [{0}] m_nMovieCount=[{1}]",
                    this.m_nMusicCount, this.m_nMovieCount), LogLevel.Debug);
            }

            return true;
        }

        /// <summary>
        /// 断开设备连接
        /// </summary>
        /// <returns>是否成功</returns>
        public bool DisConnect()
        {
            // Only logs; nothing is closed or reset here.
            Log(string.Format("IPOD-> iPodeDevice DisConnect {0}", devInfo.PSN), LogLevel.Debug);
            return true;
        }

        /// <summary>
        /// 读取设备信息
        /// </summary>
        public void LoadInfo()
        {
            // Reads OS version, language, rotation and missing ids from the plist; it returns
            // early when Connect has not set devicePath.
            Log("IPOD-> iPodeDevice LoadInfo start", LogLevel.Record);
            try
            {
                string configpath = string.Empty;
                string tConfigDir = string.Empty;
                // Without a device path nothing is loaded, so properties that call LoadInfo keep
                // their empty values.
                if (string.IsNullOrEmpty(this.devicePath))
                {
                    return;
                }

                tConfigDir = PathUtils.Combine(this.devicePath, "ipod_control", "Device");
                if (!Directory.Exists(tConfigDir))
                {
                    Directory.CreateDirectory(tConfigDir);
                }

                configpath = Path.Combine(tConfigDir, @"ExtendedSysInfoXml");
                if (File.Exists(configpath))
                {
                    try
                    {
                        // A missing or non-numeric FamilyID is ignored and the family stays 0.
                        if (this._familyId == 0)
                        {
                            this._familyId = int.Parse(GetiPodPropertieValue(configpath, "FamilyID", "integer"));
                        }
                    }
                    catch 
                    {
                    }

                    // The build id must parse as a Version; an invalid value throws to the outer
                    // catch, which skips the remaining fields.
                    string strOsVersion = GetiPodPropertieValue(configpath, "VisibleBuildID", "string");
                    if (!string.IsNullOrEmpty(strOsVersion))
                    {
                        osVersion = new Version(strOsVersion);
                    }
                    else
                    {
                        // Unlike a missing plist, which gives 1.1 below, a plist without a build
                        // id gives 1.0.
                        osVersion = new Version(1, 0);
                    }
                    m_strLanguage = GetiPodPropertieValue(configpath, "Language", "string");
                    string strRotation = GetiPodPropertieValue(configpath, "Rotation", "integer");
                    if (!string.IsNullOrEmpty(strRotation))
                    {
                        int nRotation = Convert.ToInt32(strRotation);
                        if (nRotation == 0)
                        {
                            m_bRotation = false;
                        }
                        else
                        {
                            m_bRotation = true;
                        }
                    }

                    // Serial and FireWire id only fill empty fields, and SetUUID reruns only when
                    // the FireWire id was empty.
                    if (string.IsNullOrEmpty(this.serialNumber))
                    {
                        this.serialNumber = GetiPodPropertieValue(configpath, "SerialNumber", "string");
                    }
                    if (string.IsNullOrEmpty(this._firewireId))
                    {
                        this._firewireId = GetiPodPropertieValue(configpath, "FireWireGUID", "string");
                        SetUUID();
                    }
                }
                else
                {
                    osVersion = new Version(1, 1);
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("iPodDevice LoadInfo() error is : ", ex);
                return;
            }

            Log("IPOD-> iPodeDevice LoadInfo end", LogLevel.Record);
        }

        /// <summary>
        /// Enters syncRoot; each call needs a matching EndCopyValue on the same thread, and a
        /// thread may enter again since Monitor allows reentry.
        /// </summary>
        public void BeginCopyValue()
        {
            System.Threading.Monitor.Enter(syncRoot);
        }

        /// <summary>
        /// Returns a dictionary for a known domain; an unknown domain returns null.
        /// </summary>
        public NSDictionary CopyValue(string domain)
        {
            NSDictionary nodes = null;
            // Null or empty maps to "Default".
            if (string.IsNullOrEmpty(domain))
            {
                domain = "Default";
            }
            switch (domain)
            {
                case "Default":
                    nodes = DefaultValue();
                    break;
                case "com.apple.disk_usage":
                    nodes = Disk_usageValue();
                    break;
                case "com.apple.mobile.iTunes":
                    nodes = UseMinITunesVersion();
                    break;
            }
            return nodes;
        }

        NSDictionary UseMinITunesVersion()
        {
            NSDictionary itunesverion = new NSDictionary();
            if (string.IsNullOrEmpty(this.m_strMiniTunesVer))
            {
                itunesverion.Add("MinITunesVersion", this.m_strMiniTunesVer);
                return itunesverion;
            }
            else
            {
                return itunesverion;
            }
        }

        NSDictionary Disk_usageValue()
        {
            // Sizes are refreshed from the drive on every call; the system capacity entries are
            // always 0.
            GetiPodDiskSize();
            NSDictionary disk_usage = new NSDictionary();
            disk_usage.Add("TotalDataCapacity", this.m_lTotalSpace);
            disk_usage.Add("TotalDataAvailable", this.m_lFreeSpace);
            disk_usage.Add("TotalSystemAvailable", 0);
            disk_usage.Add("TotalSystemCapacity", 0);
            return disk_usage;
        }

        /// <summary>
        /// Reading OSVersion here may call LoadInfo, and DeviceName may query db, which needs a
        /// prior Connect.
        /// </summary>
        NSDictionary DefaultValue()
        {
            NSDictionary Default = new NSDictionary();
            Default.Add("DeviceClass", this.DeviceClass);
            Default.Add("DeviceName", this.DeviceName);
            Default.Add("OSVersion", this.OSVersion);
            Default.Add("Language", this.Language);
            Default.Add("Rotation", this.Rotation);
            return Default;
        }

        /// <summary>
        /// Monitor.Exit throws SynchronizationLockException if this thread does not hold syncRoot.
        /// </summary>
        public void EndCopyValue()
        {
            System.Threading.Monitor.Exit(this.syncRoot);
        }

        public bool HasSyncService(string module)
        {
            return false;
        }

        /// <summary>
        /// Media entry holding the item count and the physical size in bytes.
        /// </summary>
        private NSDictionary CreateMediaNode(int count, long size)
        {
            NSDictionary Mediaobj = new NSDictionary();
            Mediaobj.Add("_Count", count);
            Mediaobj.Add("_PhysicalSize", size);
            return Mediaobj;
        }

        //创建返回值
        private NSDictionary CreateDataStatisXML()
        {
            try
            {
                NSDictionary objRoot = new NSDictionary();
                //创建"Params"，为Dictionary格式。
                NSDictionary obj1 = new NSDictionary();
                //添加"Media"
                NSDictionary obj2 = new NSDictionary();

                // Layout: Params holds Media plus _FreeSize and PhysicalSize, and Media holds
                // Music and Movie nodes; the numbers come from the last Connect and disk query.
                objRoot.Add("Params", obj1);
                obj1.Add("Media", obj2);
                obj1.Add("_FreeSize", this.m_lFreeSpace);
                obj1.Add("PhysicalSize", this.m_lTotalSpace);
                obj2.Add("Music", CreateMediaNode(this.m_nMusicCount, this.m_lMusicSize));
                obj2.Add("Movie", CreateMediaNode(this.m_nMovieCount, this.m_lMovieSize));
                return objRoot;
            }
            catch (Exception err)
            {
                Log("iPodDevice CreateDataStatisXML() error is : " + err.Message, LogLevel.Warn);
                return null;
            }
        }

        /// <summary>
        /// Disposes only the parts that were created: the file system, the media database and the
        /// db from Connect.
        /// </summary>
        public void Dispose()
        {
            if (this.fileSystem != null)
                this.fileSystem.Dispose();
            if (this.mediaDB != null)
                this.mediaDB.Dispose();
            if (this.db != null)
                this.db.Dispose();
        }
        #endregion

        /// <summary>
        /// Domain and key are ignored; the value always becomes the default playlist name, and true
        /// is returned.
        /// </summary>
        internal bool SetValue(string domain, string key, string value)
        {
            this.db.SetDefaultplaylistName(value);
            return true;
        }

        public string BuiltVersion
        {
            get { return string.Empty; }
        }

        public string DevicePath
        {
            get { return this.devicePath; }
        }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName
        {
            get
            {
                // The name is cached after the first read; when the playlist name cannot be read
                // the product type is used.
                if (string.IsNullOrEmpty(this.deviceName))
                {
                    bool result = this.db.GetDefaultplaylistName(out this.deviceName);
                    if (!result)
                    {
                        this.deviceName = this.productType;
                    }
                }
                return this.deviceName;
            }
            set
            {
                bool result = SetValue(string.Empty, "DeviceName", value);
                if (result)
                {
                    this.deviceName = value;
                }
            }
        }

        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceClass
        {
            get { return "iPod"; }
        }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string ProductType
        {
            get { return this.productType; }
        }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string Product
        {
            get { return productType; }
        }

        /// <summary>
        /// 产品 SoC 芯片主版本号
        /// </summary>
        public int ProductMajor
        {
            get { return 1; }
        }

        /// <summary>
        /// 产品 SoC 芯片次级版本号
        /// </summary>
        public int ProductMinor
        {
            get { return 1; }
        }

        public string FirewireId
        {
            get
            {
                // FirewireId, UDID, SerialNumber and OSVersion all call LoadInfo when their cached
                // value is empty, so they depend on Connect having set the device path.
                if (string.IsNullOrEmpty(this._firewireId))
                {
                    LoadInfo();
                }
                return this._firewireId;
            }
        }

        /// <summary>
        /// 设别唯一标识
        /// </summary>
        public string UDID
        {
            get
            {
                if (string.IsNullOrEmpty(this.udid))
                {
                    LoadInfo();
                }
                return this.udid.ToLower();
            }
        }

        public string SerialNumber
        {
            get
            {
                if (string.IsNullOrEmpty(this.serialNumber))
                {
                    LoadInfo();
                }

                return this.serialNumber;
            }
        }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public Version OSVersion
        {
            get
            {
                // After LoadInfo with a device path this is at least 1.0 or 1.1, unless the build
                // id failed to parse.
                if (this.osVersion == null)
                {
                    LoadInfo();
                }
                return this.osVersion;
            }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public string Language
        {
            get { return this.m_strLanguage; }
        }

        /// <summary>
        /// 旋转
        /// </summary>
        public bool Rotation
        {
            get { return this.m_bRotation; }
        }

        /// <summary>
        /// 是否为越狱设备
        /// </summary>
        public bool Jailbreaked
        {
            get { return true; }
        }

        /// <summary>
        /// 文件系统
        /// </summary>
        public IFileSystem FileSystem
        {
            // Created on first access and then reused.
            get
            {
                if (this.fileSystem == null)
                {
                    this.fileSystem = new iPodFileSystem(this);
                }
                return this.fileSystem;
            }
        }

        /// <summary>
        /// 媒体库
        /// </summary>
        public IMediaDB MediaDB
        {
            get
            {
                // Nano 5, 6 and 7 are detected by their product type string; the chosen database
                // is cached, so later calls return it even if db changes.
                string nanoFileName = this.productType.Trim().ToLower().Replace(" ", string.Empty);
                if (nanoFileName.Contains("nano6")
                    || nanoFileName.Contains("nano5")
                    || nanoFileName.Contains("nano7"))
                {
                    if (this.mediaDB == null)
                    {
                        this.mediaDB = new NanoMediaDB(this, this.devicePath);
                    }
                    return this.mediaDB;
                }
                else
                {
                    if (this.mediaDB == null)
                    {
                        this.mediaDB = this.db;
                    }
                    return this.mediaDB;
                }
            }
        }

        public NSDictionary DataStatistics
        {
            // A new dictionary is built on each read, or null if building fails.
            get { return CreateDataStatisXML(); }
        }

        public Capacitabilities Capacitabilities
        {
            get { return Capacitabilities.SDCard; }
        }
    }

}
