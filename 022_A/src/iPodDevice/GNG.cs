/*
 * Represents one connected player that appears to the host as a mounted drive. Identity and
 * capability values are read out of text files on that drive and exposed through the IMG
 * properties. Connect runs UpdateDeviceInfo only while mMountedDrive is empty. UpdateDeviceInfo
 * derives the product id from the model name, finds the drive, reads disk space, creates folders,
 * may run an external helper and write a config file, and then builds mDeviceId. Several property
 * getters lazily call ProcessIpodDeviceInfo to fill firmware, serial and database fields from a
 * config file on the drive. All these steps share state through the private fields, so the order
 * of calls matters.
 */
using DeviceConnection;
using System;
using System.IO;
using System.Text;
using System.Threading;
using Utilities;

namespace iPodDevice
{
    /// <summary>
    /// A caller constructs this with the device and a partition flag, then calls Connect. ModelName
    /// (when not cached), SetValue and the non-nano/touch BatteryManager path all depend on
    /// mDeviceConfiguration, which only Connect creates.
    /// </summary>
    class GNG : IMG, IDisposable
    {
        #region Enum Defination
        /// <summary>
        /// GetModelNo returns these values as ints and mProductId stores them. Numeric order
        /// matters: UpdateDeviceInfo treats NANO_GEN4_IPOD (0x10) through TOUCH_1G_IPOD (0x12) as
        /// one range, so any member given a value in that range joins the group.
        /// </summary>
        public enum FNG
        {
            DEVICE_PERSONALIZED = 0,
            DEVICE_REALLY_FULL = 1,
            DEVICE_ISOC_UNREADABLE = 0x2,
            DEVICE_CORRUPT_INDEX = 0x3,
            DEVICE_ISOC_UNREADABLE2 = 0x4,
            DEVICE_BAD_DRIVE = 0x5,
            DEVICE_UNKNOWN = 0x6,
            MINI_IPOD = 0x7,
            CLASSIC_IPOD = 0x9,
            NANO_GEN2_IPOD = 0xB,
            VIDEO_5G_IPOD = 0xC,
            NANO_GEN3_IPOD = 0xF,
            NANO_GEN4_IPOD = 0x10,
            NANO_GEN5_IPOD = 0x11,
            TOUCH_1G_IPOD = 0x12,
            IPOD_SHUFFLE2 = 0x80,
            CLASSIC_3RD_GEN = 0x82,
            CLASSIC_4TH_GEN = 0x84,
            VIDEO_5G_IPOD_CLASSIC = 0x85,
            NANO_GEN_3_ = 2000,
            NANO_GEN_4 = 2001,
            NANO_GEN_5 = 2002,
            TOUCH_1G = 2003
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Lowercased identity string returned by FirmwareVersion. It is set provisionally to the
        /// serial and replaced by CreateDeviceId, which appends hex text for NANO_GEN4_IPOD.
        /// </summary>
        private string mDeviceId;
        /// <summary>
        /// Value read under the DBVersion_Value key by GetDatabaseFileValues. It stays empty until
        /// some read succeeds, feeds CreateDeviceId and the written config file, and is returned by
        /// FamilyName.
        /// </summary>
        private string mDatabaseFile;
        private Version mFirmwareVersion;
        private string mFullModelName;
        private string mModelName;
        /// <summary>
        /// Root path of the device drive. Empty means not yet located, which makes Connect run
        /// UpdateDeviceInfo again and makes ProcessIpodDeviceInfo return early.
        /// </summary>
        private string mMountedDrive;
        /// <summary>
        /// An FNG value as int. It is 0 when GetModelNo matches nothing, and ProcessIpodDeviceInfo
        /// only reads it from the config file while it is still 0.
        /// </summary>
        private int mProductId;
        /// <summary>
        /// Serial number taken from the SUD cast of the device. When empty, it is read from files
        /// on the drive instead. isDriveMatching compares against it, and FirmwareVersionGB returns
        /// it.
        /// </summary>
        public string mFullModelNumber;
        private VMG mBatteryManager;
        private NMG mVolumeManager;
        /// <summary>
        /// The three space fields are refreshed together by GetDevicePowerInfo; CollectAppInfo and
        /// GetUSBPower report them.
        /// </summary>
        private long mAvailableSpace;
        private long mUsedSpace;
        private long mCapacity;
        /// <summary>
        /// The four USB fields are filled in Connect from mDeviceConfiguration. The two Ma values
        /// are reset to 0 before each read attempt.
        /// </summary>
        private int mUsbDevicePowerState;
        private long mUsbTargetMa;
        private int mUsbDeviceAttached;
        private long mUsbActualMa;
        private string mModelNumber;
        private string mFirmwareRevision;
        /// <summary>
        /// Set from a numeric flag in the config file (0 gives false, anything else true) and
        /// exposed as IsBatteryPowered.
        /// </summary>
        private bool hasArtwork;
        private IRecordDevice mDeviceInfo;
        /// <summary>
        /// GetModelNo sets this to 0, 1 or 3 for model matches. The device-state branches and the
        /// no-match case leave it unchanged.
        /// </summary>
        public int mMediaType;
        /// <summary>
        /// Created only in Connect, so it is null until Connect gets past the mount and
        /// config-folder checks.
        /// </summary>
        private XNG mDeviceConfiguration;
        /// <summary>
        /// When true and the parent device has endpoints, UpdateDeviceInfo takes the first
        /// endpoint's root name as the drive instead of searching.
        /// </summary>
        private bool m_bPartitioned;
        /// <summary>
        /// Monitor lock used only by RequestExclusiveAccess and ReleaseExclusiveAccess.
        /// </summary>
        private object mLockObject = new object();
        /// <summary>
        /// Starts true. getMountedDriveLetter sets it to false when a NANO_GEN4_IPOD database value
        /// cannot be read, which makes UpdateDeviceInfo write the artwork config. Nothing in this
        /// class sets it back to true.
        /// </summary>
        private bool mGotRequiredInfo = true;
        #endregion

        #region Device Info

        /// <summary>
        /// Only stores its arguments. No drive or file access happens until Connect.
        /// </summary>
        public GNG(IRecordDevice recordDevice, bool partitioned)
        {
            this.mDeviceInfo = recordDevice;
            m_bPartitioned = partitioned;
            hasArtwork = false;
        }

        /// <summary>
        /// Casts the device to SUD, so a device of another type throws here; UpdateDeviceInfo's
        /// outer catch logs that. GetModelNo also sets mMediaType as a side effect. The lowercased
        /// serial becomes a provisional mDeviceId that CreateDeviceId later overwrites.
        /// </summary>
        private void GetProductIdAndModelFullName(IRecordDevice recordDevice)
        {
            DebugTrace("Get the Product id and fullName", LogLevel.ccAllLog);
            mProductId = GetModelNo(((SUD)recordDevice).ModelName);
            mFullModelNumber = ((SUD)recordDevice).SerialNumber;
            mFullModelName = ((SUD)recordDevice).ModelName;
            mDeviceId = mFullModelNumber.ToLower();
            DebugTrace("Get the Complete logic", LogLevel.ccAllLog);
        }

        /// <summary>
        /// Reads space figures for mMountedDrive. Used space is total minus free: 8,000,000 total
        /// and 3,000,000 free give 5,000,000 used. DriveInfo throws when the path is not a valid
        /// drive; UpdateDeviceInfo wraps this call in a try, CollectAppInfo does not.
        /// </summary>
        private void GetDevicePowerInfo()
        {
            DriveInfo storageInfo = new DriveInfo(mMountedDrive);
            mAvailableSpace = storageInfo.AvailableFreeSpace;
            mCapacity = storageInfo.TotalSize;
            mUsedSpace = mCapacity - mAvailableSpace;
        }

        /// <summary>
        /// Steps run in a fixed order. The product id comes first because getMountedDriveLetter
        /// checks it for NANO_GEN4_IPOD. Next come the drive, space and folders, then the helper
        /// and config file, and CreateDeviceId last, so the id sees the final serial and database
        /// value. Any exception is logged and not rethrown.
        /// </summary>
        private void UpdateDeviceInfo(IRecordDevice recordDevice)
        {
            try
            {
                string letter = string.Empty;
                // An empty letter makes getMountedDriveLetter search all removable drives instead.
                if (recordDevice.ParentDevice.DeviceEndPoints.Length > 0)
                {
                    if (this.m_bPartitioned)
                    {
                        letter = recordDevice.ParentDevice.DeviceEndPoints[0].RootDirectory.Name;
                    }
                }

                // Must precede getMountedDriveLetter, which reads mProductId and mFullModelNumber.
                GetProductIdAndModelFullName(recordDevice);

                DebugTrace(string.Format(Resources_iPodDevice.msg_UpdateDeviceInfo, ((SUD)recordDevice).ModelName), LogLevel.ccTraceLog);
                mMountedDrive = getMountedDriveLetter(letter, ((SUD)recordDevice).SerialNumber);
                // Returning here leaves mMountedDrive empty, so Connect reports false and a later
                // Connect tries again.
                if (string.IsNullOrEmpty(mMountedDrive))
                {
                    DebugTrace(Resources_iPodDevice.iPodMountFailed, LogLevel.ccErrorLog);
                    return;
                }
                // This inner try lets a space or folder failure be logged without skipping the
                // identity steps after it.
                try
                {
                    GetDevicePowerInfo();
                    // The range 0x10 to 0x12 covers NANO_GEN4_IPOD, NANO_GEN5_IPOD and
                    // TOUCH_1G_IPOD.
                    if (mProductId >= (int)FNG.NANO_GEN4_IPOD && mProductId <= (int)FNG.TOUCH_1G_IPOD)
                    {
                        string path = Path.Combine(mMountedDrive, Resources_iPodDevice.iPodAlbumArtFolder);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    LogHandler.ExceptionHandler(Resources_iPodDevice.unable_get_device_drive_details + mMountedDrive, ex);
                }

                DebugTrace(string.Format(Resources_iPodDevice.dbg_DeviceMountedDir, mMountedDrive), LogLevel.ccTraceLog);

                // Only a NANO_GEN4_IPOD with no database value yet reaches CreateDummyItunesFile,
                // which may run an external helper several times and block for seconds.
                if (string.IsNullOrEmpty(mDatabaseFile) && mProductId == (int)FNG.NANO_GEN4_IPOD)
                {
                    CreateDummyItunesFile(mMountedDrive, mFullModelName);
                }

                // The flag is false only when getMountedDriveLetter read no database value for a
                // NANO_GEN4_IPOD, so only that case writes the artwork config here.
                if (!this.mGotRequiredInfo)
                {
                    CopyArtworkConfigToDevice(recordDevice, mMountedDrive);
                }

                // If the value is still missing, one more read is tried from the iPodDBFile path.
                // If that fails too, the method returns before CreateDeviceId and mDeviceId keeps
                // the lowercased serial.
                if (mProductId == (int)FNG.NANO_GEN4_IPOD)
                {
                    if (string.IsNullOrEmpty(mDatabaseFile))
                    {
                        string filePath = Path.Combine(mMountedDrive, Resources_iPodDevice.iPodDBFile);
                        mDatabaseFile = GetDatabaseFileValues(filePath, Resources_iPodDevice.DBVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                        if (string.IsNullOrEmpty(mDatabaseFile))
                        {
                            DebugTrace(string.Format(Resources_iPodDevice.error_iPodDBRetrieval, mFullModelName), LogLevel.ccAllLog);
                            return;
                        }
                    }
                }
                CreateDeviceId();
            }

            catch (System.Exception ex)
            {
                LogHandler.ExceptionHandler(Resources_iPodDevice.err_CheckForiPod, ex);
            }
        }

        protected void DebugTrace(string traceMessage, LogLevel logLevel)
        {
            LogHandler.TraceMethodTrace(traceMessage, logLevel);
        }

        /// <summary>
        /// Accepts the handle without storing or using it.
        /// </summary>
        public void SetWindowHandle(IntPtr handle)
        {
        }

        /// <summary>
        /// For NANO_GEN4_IPOD, the id is the serial followed by the hex of the database value's
        /// ASCII bytes. For example, "12" gives bytes 0x31 and 0x32, which BitConverter.ToString
        /// renders as "31-32"; the HexSeparator text is stripped from that and the result is
        /// appended. Every other product uses the serial alone. Either way the result is
        /// lowercased.
        /// </summary>
        private void CreateDeviceId()
        {
            if (mProductId == (int)FNG.NANO_GEN4_IPOD)
            {
                if (!string.IsNullOrEmpty(mDatabaseFile))
                {
                    mDeviceId = mFullModelNumber + BitConverter.ToString(Encoding.ASCII.GetBytes(mDatabaseFile)).Replace(Resources_iPodDevice.HexSeparator, string.Empty);
                    // The padding is appended once, not repeated until some length is reached.
                    if (mDeviceId.Length < 40)
                    {
                        mDeviceId = mDeviceId + Resources_iPodDevice.DeviceIdPadding;
                    }
                }
                else
                {
                    // A NANO_GEN4_IPOD without a database value keeps whatever mDeviceId already
                    // held.
                    DebugTrace(Resources_iPodDevice.error_DeviceIdNotCreated, LogLevel.ccAllLog);
                }
            }
            else
            {
                mDeviceId = mFullModelNumber;
            }
            mDeviceId = mDeviceId.ToLower();
        }

        /// <summary>
        /// The name is trimmed, lowercased and stripped of spaces first, so " iPod Nano " becomes
        /// "ipodnano". Checks run top to bottom and the first substring match wins, so moving a
        /// branch above another can change the product id for names that contain both strings. The
        /// method returns 0 when nothing matches.
        /// </summary>
        private int GetModelNo(string modelName)
        {
            int productID = 0;
            string modelLower = modelName.Trim().ToLower().Replace(" ", string.Empty);
            if (modelLower.Contains(Resources_iPodDevice.modelName_ipodClassic5LowerCase))
            {
                productID = (int)FNG.VIDEO_5G_IPOD_CLASSIC;
                mMediaType = 0;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodClassic4LowerCase))
            {
                productID = (int)FNG.CLASSIC_4TH_GEN;
                mMediaType = 0;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodClassic3LowerCase))
            {
                productID = (int)FNG.CLASSIC_3RD_GEN;
                mMediaType = 0;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodShuffleLowerCase))
            {
                productID = (int)FNG.IPOD_SHUFFLE2;
                mMediaType = 0;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodTouchLowerCase))
            {
                productID = (int)FNG.TOUCH_1G_IPOD;
                mMediaType = 3;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodNanoV5LowerCase))
            {
                productID = (int)FNG.NANO_GEN5_IPOD;
                mMediaType = 3;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodNanoV4LowerCase))
            {
                productID = (int)FNG.NANO_GEN4_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodNanoV3LowerCase))
            {
                productID = (int)FNG.NANO_GEN3_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodVideoLowerCase))
            {
                productID = (int)FNG.VIDEO_5G_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodClassicLowerCase))
            {
                productID = (int)FNG.CLASSIC_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodMiniLowerCase))
            {
                productID = (int)FNG.MINI_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipodNanoLowerCase))
            {
                productID = (int)FNG.NANO_GEN2_IPOD;
                mMediaType = 1;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_ipod3rdGenLowerCase))
            {
                productID = (int)FNG.DEVICE_UNKNOWN;
                mMediaType = 0;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_Product5LowerCase))
            {
                productID = (int)FNG.DEVICE_BAD_DRIVE;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_Product4LowerCase))
            {
                productID = (int)FNG.DEVICE_ISOC_UNREADABLE2;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_Product2LowerCase))
            {
                productID = (int)FNG.DEVICE_ISOC_UNREADABLE;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_Product1LowerCase))
            {
                productID = (int)FNG.DEVICE_REALLY_FULL;
            }
            else if (modelLower.Contains(Resources_iPodDevice.modelName_Product3LowerCase))
            {
                productID = (int)FNG.DEVICE_CORRUPT_INDEX;
            }
            return productID;
        }

        /// <summary>
        /// An empty argument or "any" (any case) triggers a search of ready removable drives; any
        /// other value is used as given. The drive found here is then read for the database value
        /// and serial, and gets its folders created. An exception is logged, and whatever driveName
        /// held at that point is returned.
        /// </summary>
        private string getMountedDriveLetter(string userSpecifiedDriveLetter, string serialNumber)
        {
            string driveName = string.Empty;
            try
            {
                DebugTrace(Resources_iPodDevice.msg_GettingFullDriveName, LogLevel.ccTraceLog);
                DriveInfo[] drives = DriveInfo.GetDrives();

                // The null and length checks only guard the trace message.
                if (drives != null)
                {
                    if (drives.Length > 0)
                    {
                        DebugTrace(string.Format(Resources_iPodDevice.msg_DriveCount, drives.Length), LogLevel.ccAllLog);
                    }
                }
                if (string.IsNullOrEmpty(userSpecifiedDriveLetter) || userSpecifiedDriveLetter.ToLower().Equals("any"))
                {
                    string backupDrive = string.Empty;
                    foreach (DriveInfo drive in drives)
                    {
                        if (drive.IsReady)
                        {
                            if (drive.DriveType == DriveType.Removable)
                            {
                                // backupDrive is overwritten for each ready removable drive
                                // checked. If none matches, the last one checked is used: with E:
                                // and F: removable and neither matching, the result is F:.
                                backupDrive = drive.Name;
                                bool found = isDriveMatching(drive.Name, serialNumber);
                                if (found)
                                {
                                    driveName = drive.Name;
                                    break; // once found, stop looking for other drives
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(driveName))
                    {
                        // driveName stays empty only when no ready removable drive exists, and
                        // UpdateDeviceInfo then stops.
                        driveName = backupDrive;
                        DebugTrace(Resources_iPodDevice.msg_NoDriveCandidates, LogLevel.ccAllLog);
                    }
                }
                else
                {
                    driveName = userSpecifiedDriveLetter;
                }

                if (!string.IsNullOrEmpty(driveName))
                {
                    string mountedDrivePath = Path.Combine(driveName, Resources_iPodDevice.iPod_Control);

                    // Relies on UpdateDeviceInfo having set mProductId before calling this.
                    if (mProductId == (int)FNG.NANO_GEN4_IPOD)
                    {
                        mDatabaseFile = GetDatabaseFileValues(mountedDrivePath, Resources_iPodDevice.DBVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                        if (string.IsNullOrEmpty(mDatabaseFile))
                        {
                            mGotRequiredInfo = false;
                        }
                    }

                    if (string.IsNullOrEmpty(mFullModelNumber))
                    {
                        mFullModelNumber = GetDatabaseFileValues(mountedDrivePath, Resources_iPodDevice.iPodDeviceSerialNumber_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                    }

                    // Folders are created on whichever drive was chosen, including the fallback or
                    // a caller-given drive. A failure here is caught below, and the drive is still
                    // returned.
                    checkAndCreateDirectories(driveName);
                }
                DebugTrace(Resources_iPodDevice.dbg_getMountedDriveLetter + driveName, LogLevel.ccAllLog);
            }
            catch (System.Exception ex)
            {
                LogHandler.ErrorHandler(Resources_iPodDevice.err_getMountedDriveLetter, ex);
            }
            return driveName;
        }
        /// <summary>
        /// A drive matches when the sys-info directory exists and, if a serial is known, that
        /// serial contains expectedValue ignoring case. With no known serial, the directory alone
        /// decides. Called from UpdateDeviceInfo, mFullModelNumber already holds the same serial
        /// that is passed as expectedValue. Any exception counts as no match.
        /// </summary>
        private bool isDriveMatching(string drive, string expectedValue)
        {
            bool matchingDrive = false;
            string deviceSysInfo = Path.Combine(drive, Resources_iPodDevice.iPodDeviceSysInfo);
            try
            {
                if (Directory.Exists(deviceSysInfo))
                {
                    matchingDrive = true;
                    string mountedDrivePath = Path.Combine(drive, Resources_iPodDevice.iPod_Control);
                    // A serial read here stays in mFullModelNumber, so later drives in the same
                    // search are compared against it.
                    if (string.IsNullOrEmpty(mFullModelNumber))
                    {
                        mFullModelNumber = GetDatabaseFileValues(mountedDrivePath, Resources_iPodDevice.iPodDeviceSerialNumber_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                    }
                    if (!string.IsNullOrEmpty(mFullModelNumber))
                    {
                        if (!mFullModelNumber.ToLower().Contains(expectedValue.ToLower()))
                        {
                            matchingDrive = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                matchingDrive = false;
                LogHandler.ExceptionHandler(Resources_iPodDevice.dbg_isDriveMatching + drive, ex);
            }
            return matchingDrive;
        }

        /// <summary>
        /// Creates four top-level folders and then 50 numbered subfolders (indexes 0 to 49, named
        /// through the ArtworkDB_Data_Folder_Item format) under the ArtworkDB folder. Existing
        /// folders are left untouched, and exceptions propagate to getMountedDriveLetter's catch.
        /// </summary>
        private void checkAndCreateDirectories(string driveName)
        {
            string artworkDir = Path.Combine(driveName, Resources_iPodDevice.iPod_Album_Artwork);
            if (!Directory.Exists(artworkDir))
            {
                Directory.CreateDirectory(artworkDir);
            }

            string photoDataPath = Path.Combine(driveName, Resources_iPodDevice.Photos_Folder_Name);
            if (!Directory.Exists(photoDataPath))
            {
                DirectoryInfo photoDir = Directory.CreateDirectory(photoDataPath);
            }

            string artworkDbDataPath = Path.Combine(driveName, Resources_iPodDevice.ArtworkDB_Data_Folder_Name);
            if (!Directory.Exists(artworkDbDataPath))
            {
                Directory.CreateDirectory(artworkDbDataPath);
            }

            string artworkDbPath = Path.Combine(driveName, Resources_iPodDevice.ArtworkDB_Folder_Name);
            if (!Directory.Exists(artworkDbPath))
            {
                DirectoryInfo di = Directory.CreateDirectory(artworkDbPath);
            }

            int idx = 0;
            for (idx = 0; idx < 50; idx++)
            {
                string name = string.Format(Resources_iPodDevice.ArtworkDB_Data_Folder_Item, idx);
                string path = Path.Combine(artworkDbPath, name);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
        }

        /// <summary>
        /// Acts only when the model name contains the nano-v4 string. An existing file that yields
        /// no database value is deleted, and then an external helper is run to produce it. Any
        /// failure is logged.
        /// </summary>
        private void CreateDummyItunesFile(string driveName, string modelName)
        {
            try
            {
                string iPodControlPath = Path.Combine(driveName, Resources_iPodDevice.iPodDBFile);
                bool mIsServer = false;

                string modelLower = modelName.Trim().ToLower().Replace(" ", string.Empty);
                if (modelLower.Contains(Resources_iPodDevice.modelName_ipodNanoV4LowerCase))
                {
                    mIsServer = true;
                }

                if (File.Exists(iPodControlPath))
                {
                    if (mIsServer)
                    {
                        mDatabaseFile = GetDatabaseFileValues(iPodControlPath, Resources_iPodDevice.DBVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                        if (string.IsNullOrEmpty(mDatabaseFile))
                        {
                            try
                            {
                                File.Delete(iPodControlPath);
                            }
                            catch (System.Exception ex)
                            {
                                LogHandler.ExceptionHandler(Resources_iPodDevice.error_deleteControlFile, ex);
                            }
                        }
                    }
                }

                if (mIsServer)
                {
                    // The helper runs only when no value is known yet.
                    if (string.IsNullOrEmpty(mDatabaseFile))
                    {
                        int noOfRetries = 0;
                        // Retry trace: noOfRetries goes 0→1 and 1→2, each with a one-second sleep,
                        // and breaks when it reaches 2. That allows at most three helper runs,
                        // each waited on for up to 5000 ms, so the worst case is about 17 s. A
                        // success still takes one sleep before the while condition ends the loop.
                        do
                        {
                            // Create the full path of Device File
                            string cmdLine = Path.Combine(GMK.DeviceLogStoragePath, Resources_iPodDevice.RetrieveServerDev);
                            // The pipe key is built from mMountedDrive, so the helper targets the
                            // drive UpdateDeviceInfo found.
                            string key = string.Format(Resources_iPodDevice.driveKeyForMac, mMountedDrive);
                            IDeviceTask pipesObj = DriverInstallerUtils.GetPipe(key, cmdLine);
                            bool hasCompleted = pipesObj.WaitForExit(5000);

                            if (System.IO.File.Exists(iPodControlPath))
                            {

                                if (mIsServer)
                                {
                                    mDatabaseFile = GetDatabaseFileValues(iPodControlPath, Resources_iPodDevice.DBVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                                }
                            }
                            if (noOfRetries > 1)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                noOfRetries++;
                            }
                        } while (string.IsNullOrEmpty(mDatabaseFile));
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHandler.ExceptionHandler(Resources_iPodDevice.unable_to_create_control_file, ex);
            }
        }

        /// <summary>
        /// Returns early when the config file already exists and a serial is known. Otherwise it
        /// recomputes the product id, serial and device id from the device, builds a dictionary
        /// with a nested artwork dictionary, and hands it to VQK for writing at the target path.
        /// </summary>
        private void CopyArtworkConfigToDevice(IRecordDevice recordDevice, string driveName)
        {
            DebugTrace(Resources_iPodDevice.msg_copyArtworkConfig, LogLevel.ccTraceLog);
            string configFileTargetLocation = string.Empty;
            string directoryPath = string.Empty;

            directoryPath = ZOK.FinalPath(driveName, Resources_iPodDevice.iPodDeviceSysInfo, Resources_iPodDevice.iPodDeviceFolder);

            configFileTargetLocation = Path.Combine(directoryPath, Resources_iPodDevice.ArtworkConfigFile);

            if (File.Exists(configFileTargetLocation))
            {
                if (!string.IsNullOrEmpty(mFullModelNumber))
                {
                    return;
                }
            }

            if (!Directory.Exists(directoryPath))
            {
                DebugTrace(string.Format(Resources_iPodDevice.msg_UpdatingDestDirPath, directoryPath), LogLevel.ccTraceLog);
                DirectoryInfo di = Directory.CreateDirectory(directoryPath);
            }

            // These reassignments overwrite any serial read from the drive with the device's own
            // serial before the id is rebuilt.
            mProductId = GetModelNo(((SUD)recordDevice).ModelName);
            mFullModelNumber = ((SUD)recordDevice).SerialNumber;
            CreateDeviceId();

            TQK temp = new TQK();
            temp.Add(Resources_iPodDevice.SYS_ALBUM_ARTWORK, false);
            temp.Add(Resources_iPodDevice.SYS_PRODUCT_ARTWORK, true);
            temp.Add(Resources_iPodDevice.SYS_PHOTO_ARTWORK, true);

            TQK dict = new TQK();
            dict.AddString(Resources_iPodDevice.SYS_DEVICE_TYPE, Resources_iPodDevice.SYS_PRODUCT_ARTWORK);
            dict.Add(Resources_iPodDevice.SYS_PRODUCT_ID, mProductId);
            dict.AddString(Resources_iPodDevice.iPodDeviceSerialNumber_Value, mFullModelNumber);
            // The database entry is written only when a value is known, so the file can lack that
            // key.
            if (!string.IsNullOrEmpty(mDatabaseFile))
            {
                dict.AddString(Resources_iPodDevice.DBVersion_Value, mDatabaseFile);
            }
            dict.Add(Resources_iPodDevice.SYS_PRODUCT_LIFECYCLEID, 3);
            dict.Add(Resources_iPodDevice.SYS_ARTWORK_INFO, temp);
            dict.AddString(Resources_iPodDevice.SYS_KEY_MODEL, Resources_iPodDevice.SYS_KEY_MODEL_VALUE);
            dict.Add(Resources_iPodDevice.SYS_ARTWORK_ENABLED, true);

            VQK iniParameter = new VQK(dict);
            iniParameter.AddPath(configFileTargetLocation, XQK.Csharp);
        }

        /// <summary>
        /// Reads the whole file as UTF-8, builds a key marker from valueName, splits the text on
        /// that marker and on STARTWITH, and extracts the value from the second piece. Returns
        /// empty when the file is missing or empty, when fewer than two pieces result, or on any
        /// parse error. Open and read errors are not caught here and reach the caller.
        /// </summary>
        private string GetDatabaseFileValues(string finalPath, string valueName, string representationID)
        {
            string valueFromRead = string.Empty;
            string schValue = string.Empty;
            if (File.Exists(finalPath))
            {
                FileStream configFileInput = null;
                try
                {
                    // A single Read call fills the buffer, and the count it returns is not
                    // checked.
                    configFileInput = new FileStream(finalPath, FileMode.Open);
                    byte[] dataFromFile = new byte[(int)configFileInput.Length];
                    int inlineNumberOfChars = configFileInput.Read(dataFromFile, 0, (int)configFileInput.Length);
                    schValue = System.Text.Encoding.UTF8.GetString(dataFromFile);
                }
                finally
                {
                    if (configFileInput != null)
                    {
                        configFileInput.Close();
                    }
                }
                if (!string.IsNullOrEmpty(schValue))
                {
                    try
                    {
                        string keyName = string.Format(Resources_iPodDevice.KEYNAMETOGETDBVALUE, valueName);
                        string valueTo = string.Format(Resources_iPodDevice.VALUETO, representationID);
                        string DevValue = string.Format(Resources_iPodDevice.vALUETO1, representationID);
                        string[] splitValue;
                        ClearDbValToGetArtworkTypes(schValue, keyName, Resources_iPodDevice.STARTWITH, out splitValue);
                        // Because empty entries are removed, text that starts with a separator
                        // shifts the pieces. Index 1 is then the piece after the second separator.
                        if (splitValue.Length >= 2)
                        {
                            // A null array from ClearDbValToGetArtworkTypes throws on Length here,
                            // lands in the catch below and yields empty.
                            valueFromRead = GetValueFromSplittedStr(splitValue[1], valueTo, DevValue);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        LogHandler.ExceptionHandler(Resources_iPodDevice.error_unable_to_read_data_from + valueName, ex);
                        valueFromRead = string.Empty;
                    }
                }
            }
            return valueFromRead;
        }

        /// <summary>
        /// Takes the text between the first valueTo and the next DevTo found from that point. With
        /// markers "A=" and ";" in "xxA=val;yy": start is 2, DevTo sits 5 further on so BufferA is
        /// 7, and the length is 7-2-2=3, giving "val". A missing DevTo makes the length negative,
        /// Substring throws, and the result is empty.
        /// </summary>
        private string GetValueFromSplittedStr(string aString, string valueTo, string DevTo)
        {
            string value = string.Empty;
            try
            {
                aString = aString.Replace("<string>", string.Empty);
                // Spaces are removed before the search, so a value containing spaces comes back
                // without them.
                aString = aString.Replace(" ", string.Empty);
                int valueFromTo = aString.IndexOf(valueTo);
                if (valueFromTo >= 0)
                {
                    string tempBuffer = (aString.Substring(valueFromTo));
                    int BufferA = (valueFromTo + tempBuffer.IndexOf(DevTo));
                    int valueLength = BufferA - valueFromTo - valueTo.Length;
                    // valueTo sitting at the very end leaves nothing after it, so the value is
                    // empty.
                    if (valueFromTo + valueTo.Length >= aString.Length)
                    {
                        value = string.Empty;
                    }
                    else
                    {
                        value = aString.Substring(valueFromTo + valueTo.Length, valueLength);
                    }
                }
            }
            catch (System.Exception)
            {
                value = string.Empty;
            }
            return value;
        }

        /// <summary>
        /// The "&lt;string&gt;" and space removal must match GetValueFromSplittedStr, which repeats
        /// it, so marker positions line up. On failure splitStr is null, not an empty array.
        /// </summary>
        private void ClearDbValToGetArtworkTypes(string unsplittedArtworkValue, string keyName, string startwith, out string[] splitStr)
        {
            try
            {
                string[] splitValue = new string[] { keyName, startwith };
                string[] separators = splitValue;
                unsplittedArtworkValue = unsplittedArtworkValue.Replace("<string>", string.Empty);
                unsplittedArtworkValue = unsplittedArtworkValue.Replace(" ", string.Empty);
                splitStr = unsplittedArtworkValue.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (System.Exception)
            {
                splitStr = null;
                DebugTrace("Unable to clear db value from " + unsplittedArtworkValue, LogLevel.ccAllLog);
            }
        }

        /// <summary>
        /// Setup runs only while mMountedDrive is empty. Once the drive is set, later calls return
        /// true without redoing anything. The method returns false when no drive was found or when
        /// the config folder is missing.
        /// </summary>
        public bool Connect()
        {
            DebugTrace(Resources_iPodDevice.msg_ConnectDevice, LogLevel.ccTraceLog);
            if (string.IsNullOrEmpty(mMountedDrive))
            {
                UpdateDeviceInfo(mDeviceInfo);
                if (string.IsNullOrEmpty(mMountedDrive))
                {
                    DebugTrace(Resources_iPodDevice.msg_DeviceNotMounted, LogLevel.ccTraceLog);
                    return false;
                }
                string configPath = ZOK.FinalPath(mMountedDrive, Resources_iPodDevice.iPodDeviceSysInfo, Resources_iPodDevice.iPodDeviceConfigFolder);
                if (!Directory.Exists(configPath))
                {
                    DebugTrace(string.Format(Resources_iPodDevice.msg_ConfigFolderMissing, configPath), LogLevel.ccTraceLog);
                    return false;
                }
                mDeviceConfiguration = new XNG(this);
                bool gotPowerState = false;
                mUsbTargetMa = 0L;
                mUsbActualMa = 0L;
                // The other three USB values are read only if this first read succeeds. Otherwise
                // the Ma values stay 0 and the int fields keep their previous values.
                gotPowerState = mDeviceConfiguration.GetIntValue(out mUsbDevicePowerState, PMG.TargetPower);
                if (gotPowerState)
                {
                    mDeviceConfiguration.GetLongValue(out mUsbTargetMa, PMG.TargetPower);
                    mDeviceConfiguration.GetIntValue(out mUsbDeviceAttached, PMG.ActualPower);
                    mDeviceConfiguration.GetLongValue(out mUsbActualMa, PMG.ActualPower);
                }
                DebugTrace(string.Format(Resources_iPodDevice.msg_UsbPowerInfo, mUsbDevicePowerState, mUsbDeviceAttached), LogLevel.ccTraceLog);
            }
            return true;
        }

        /// <summary>
        /// Only logs. The SUD cast means a device of another type throws here.
        /// </summary>
        public bool Disconnect()
        {
            DebugTrace(string.Format(Resources_iPodDevice.msg_DisconnectDevice, ((SUD)mDeviceInfo).SerialNumber), LogLevel.ccTraceLog);
            return true;
        }

        /// <summary>
        /// Returns without changes when no drive is mounted. The firmware version becomes the
        /// parsed value, or 1.0 when the config file lacks it, or 1.1 when the file is missing.
        /// Product id, database value and serial are filled only when still unset. An unparseable
        /// version string throws into the outer catch, and the fields after it stay unset.
        /// </summary>
        public void ProcessIpodDeviceInfo()
        {
            DebugTrace(Resources_iPodDevice.msg_ProcessDeviceInfo, LogLevel.ccAllLog);
            try
            {
                string configFile = string.Empty;
                string directoryPath = string.Empty;
                if (string.IsNullOrEmpty(mMountedDrive))
                {
                    return;
                }
                directoryPath = ZOK.FinalPath(mMountedDrive, Resources_iPodDevice.iPodDeviceSysInfo, Resources_iPodDevice.iPodDeviceFolder);
                if (!Directory.Exists(directoryPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(directoryPath);
                }
                configFile = Path.Combine(directoryPath, Resources_iPodDevice.ArtworkConfigFile);
                if (File.Exists(configFile))
                {
                    try
                    {
                        // The config value only replaces a product id of 0. A parse failure is
                        // ignored and leaves it at 0.
                        if (mProductId == 0)
                        {
                            mProductId = int.Parse(GetDatabaseFileValues(configFile, Resources_iPodDevice.SYS_PRODUCT_ID, Resources_iPodDevice.iPodIntegerValue));
                        }
                    }
                    catch
                    {
                    }
                    string version = GetDatabaseFileValues(configFile, Resources_iPodDevice.SoftwareVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                    if (!string.IsNullOrEmpty(version))
                    {
                        mFirmwareVersion = new Version(version);
                    }
                    else
                    {
                        mFirmwareVersion = new Version(1, 0);
                    }
                    mFirmwareRevision = GetDatabaseFileValues(configFile, Resources_iPodDevice.FirmwareVersion_, Resources_iPodDevice.iPodRepresentationId_Value);
                    string artworkValue = GetDatabaseFileValues(configFile, Resources_iPodDevice.SoftwareVersion, Resources_iPodDevice.iPodIntegerValue);
                    if (!string.IsNullOrEmpty(artworkValue))
                    {
                        int artworkFlag = Convert.ToInt32(artworkValue);
                        if (artworkFlag == 0)
                        {
                            hasArtwork = false;
                        }
                        else
                        {
                            hasArtwork = true;
                        }
                    }
                    if (string.IsNullOrEmpty(mDatabaseFile))
                    {
                        mDatabaseFile = GetDatabaseFileValues(configFile, Resources_iPodDevice.DBVersion_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                    }
                    if (string.IsNullOrEmpty(mFullModelNumber))
                    {
                        mFullModelNumber = GetDatabaseFileValues(configFile, Resources_iPodDevice.iPodDeviceSerialNumber_Value, Resources_iPodDevice.iPodRepresentationId_Value);
                        // The id is rebuilt only when the serial came from this file.
                        CreateDeviceId();
                    }
                }
                else
                {
                    mFirmwareVersion = new Version(1, 1);
                }
            }
            catch (System.Exception ex)
            {
                LogHandler.ExceptionHandler(Resources_iPodDevice.err_ProcessDeviceInfo, ex);
                return;
            }
            DebugTrace(Resources_iPodDevice.dbg_ProcessDeviceInfo, LogLevel.ccAllLog);
        }

        #endregion Device Info

        #region IMG Members

        /// <summary>
        /// Returns empty regardless of state; FamilyName is what exposes mDatabaseFile.
        /// </summary>
        public string DatabaseFile
        {
            get { return string.Empty; }
        }
        public string Md5ForPPS
        {
            get { return string.Empty; }
        }
        public int ProductID
        {
            get { return mProductId; }
        }
        /// <summary>
        /// Returns the drive root path, or null/empty before a drive is found.
        /// </summary>
        public string DBLockFileName
        {
            get { return mMountedDrive; }
        }
        public string ModelName
        {
            get
            {
                // On a cache miss this reads through mDeviceConfiguration, so it needs Connect to
                // have created it. If the read fails, the full model name is used and cached.
                if (string.IsNullOrEmpty(mModelName))
                {
                    bool got = mDeviceConfiguration.GetStringValue(out mModelName);
                    if (!got)
                    {
                        mModelName = mFullModelName;
                    }
                }
                return mModelName;
            }
            set
            {
                // The cache is updated only when SetValue reports success.
                if (SetValue(string.Empty, Resources_iPodDevice.FullModelNumber, value))
                {
                    mModelName = value; // Also update the in-memory copy
                }
            }
        }
        public string Manufacturer
        {
            get { return Resources_iPodDevice.Apple; }
        }
        public string UsageMode
        {
            get { return mFullModelName; }
        }
        public string FullModelName
        {
            get { return mFullModelName; }
        }
        public int StorageCapacity
        {
            get { return 1; }
        }
        public int DeviceCount
        {
            get { return 1; }
        }
        /// <summary>
        /// Returns the serial and triggers ProcessIpodDeviceInfo only when it is empty. It can
        /// still return empty if no drive is mounted.
        /// </summary>
        public string FirmwareVersionGB
        {
            get
            {
                if (string.IsNullOrEmpty(mFullModelNumber))
                {
                    ProcessIpodDeviceInfo();
                }
                return mFullModelNumber;
            }
        }
        /// <summary>
        /// Triggers ProcessIpodDeviceInfo only when mDeviceId is empty, then returns a lowercased
        /// copy.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                if (string.IsNullOrEmpty(mDeviceId))
                {
                    ProcessIpodDeviceInfo();
                }
                return mDeviceId.ToLower();
            }
        }
        public string FamilyName
        {
            get
            {
                if (string.IsNullOrEmpty(mDatabaseFile))
                {
                    ProcessIpodDeviceInfo();
                }
                return mDatabaseFile;
            }
        }
        /// <summary>
        /// Stays null if ProcessIpodDeviceInfo returns early for lack of a drive or fails before
        /// setting it.
        /// </summary>
        public Version SoftwareVersion
        {
            get
            {
                if (mFirmwareVersion == null)
                {
                    ProcessIpodDeviceInfo();
                }
                return mFirmwareVersion;
            }
        }
        public string BatteryVersion
        {
            get { return mFirmwareRevision; }
        }
        public bool IsBatteryPowered
        {
            get { return hasArtwork; }
        }
        public bool IsVideo
        {
            get { return true; }
        }
        /// <summary>
        /// Created once on first access and disposed in Dispose.
        /// </summary>
        public NMG VolumeManager
        {
            get
            {
                if (mVolumeManager == null)
                {
                    mVolumeManager = new HNG(this);
                }

                return mVolumeManager;
            }
        }

        /// <summary>
        /// The model check runs on every call, but whichever object is created first is cached and
        /// returned from then on. For models outside the nano v5, nano v4 and touch checks, it
        /// shares mDeviceConfiguration, which is null before Connect.
        /// </summary>
        public VMG BatteryManager
        {
            get
            {
                string fullModelName = mFullModelName.Trim().ToLower().Replace(" ", string.Empty);
                if (fullModelName.Contains(Resources_iPodDevice.modelName_ipodNanoV5LowerCase) ||
                    fullModelName.Contains(Resources_iPodDevice.modelName_ipodNanoV4LowerCase) ||
                    fullModelName.Contains(Resources_iPodDevice.modelName_ipodTouchLowerCase))
                {
                    if (mBatteryManager == null)
                    {
                        mBatteryManager = new WOG(this, mMountedDrive);
                    }
                }
                else
                {
                    if (mBatteryManager == null)
                    {
                        mBatteryManager = mDeviceConfiguration;
                    }
                }
                return mBatteryManager;
            }
        }
        /// <summary>
        /// Builds a new dictionary on each read from the values already stored.
        /// </summary>
        public TQK USBPowerMa
        {
            get { return GetUSBPower(); }
        }
        public JMG WiFiManager
        {
            get { return JMG.Default; }
        }
        /// <summary>
        /// Must be paired with ReleaseExclusiveAccess on the same thread. Monitor is re-entrant, so
        /// nested pairs from one thread work.
        /// </summary>
        public void RequestExclusiveAccess()
        {
            Monitor.Enter(this.mLockObject);
        }
        /// <summary>
        /// An empty name means TAT info. Any name matching none of the three tags returns null.
        /// </summary>
        public TQK GetTag(string tagName)
        {
            TQK resultTag = null;
            if (string.IsNullOrEmpty(tagName))
                tagName = Resources_iPodDevice.iPodTATInfo;

            if (tagName == Resources_iPodDevice.iPodTATInfo)
            {
                resultTag = CollectTATInfo();
            }
            else if (tagName == Resources_iPodDevice.iPodAppInfo)
            {
                resultTag = CollectAppInfo();
            }
            else if (tagName == Resources_iPodDevice.iPodToolTipInfo)
            {
                resultTag = CollectTolltipInfo();
            }
            return resultTag;
        }
        private TQK CollectTolltipInfo()
        {
            TQK aDictionary = new TQK();
            if (String.IsNullOrEmpty(mModelNumber))
                aDictionary.AddString(Resources_iPodDevice.FirmwareVersion, mModelNumber);
            return aDictionary;
        }
        /// <summary>
        /// Refreshes space before reporting. A DriveInfo exception is not caught here. Both
        /// reserved entries are fixed at 0.
        /// </summary>
        private TQK CollectAppInfo()
        {
            GetDevicePowerInfo();
            TQK aDictionary = new TQK();

            aDictionary.Add(Resources_iPodDevice.SYS_USB_TOTAL_SPACE, mCapacity);
            aDictionary.Add(Resources_iPodDevice.SYS_USB_ACTUAL_FREE_SPACE, mAvailableSpace);
            aDictionary.Add(Resources_iPodDevice.SYS_USB_RESERVED_FOR_HFBS, 0);
            aDictionary.Add(Resources_iPodDevice.SYS_USB_RESERVED_FOR_UPGRADE, 0);
            return aDictionary;
        }
        /// <summary>
        /// Reading these properties can start ProcessIpodDeviceInfo (SoftwareVersion) and can need
        /// mDeviceConfiguration (ModelName), so this can fail before Connect.
        /// </summary>
        private TQK CollectTATInfo()
        {
            TQK aDictionary = new TQK();
            aDictionary.AddString(Resources_iPodDevice.FamilyName, Manufacturer);
            aDictionary.AddString(Resources_iPodDevice.FullModelNumber, ModelName);
            aDictionary.Add(Resources_iPodDevice.StorageCapacity, SoftwareVersion);
            aDictionary.AddString(Resources_iPodDevice.FirmwareVersion_, BatteryVersion);
            aDictionary.Add(Resources_iPodDevice.SoftwareVersion, IsBatteryPowered);

            return aDictionary;
        }

        public void ReleaseExclusiveAccess()
        {
            // Monitor.Exit throws SynchronizationLockException if the calling thread does not hold
            // the lock.
            Monitor.Exit(this.mLockObject);
        }
        /// <summary>
        /// Refuses every value and changes nothing.
        /// </summary>
        public bool SetUsageMode(string value)
        {
            return false;
        }
        private TQK UsbMaValue(int deviceAttached, long usbMa)
        {
            TQK usbData = new TQK();
            usbData.Add(Resources_iPodDevice.SYS_USB_DEVICE_ATTACHED, deviceAttached);
            usbData.Add(Resources_iPodDevice.SYS_USB_TARGET_MA, usbMa);
            return usbData;
        }
        /// <summary>
        /// Nesting is: top → UsbPowerManagement → {PowerBudget → {two UsbMaValue entries},
        /// TotalSpace, ActualFreeSpace}. Any exception is traced and yields null instead of a
        /// dictionary.
        /// </summary>
        private TQK GetUSBPower()
        {
            try
            {
                TQK usbju = new TQK();
                TQK usbPara = new TQK();
                TQK usbinfomaDict = new TQK();
                usbju.Add(Resources_iPodDevice.UsbPowerManagement, usbPara);
                usbPara.Add(Resources_iPodDevice.PowerBudget, usbinfomaDict);
                usbPara.Add(Resources_iPodDevice.TotalSpace, mAvailableSpace);
                usbPara.Add(Resources_iPodDevice.ActualFreeSpace, mCapacity);
                usbinfomaDict.Add(Resources_iPodDevice.DEVICE_ANOTHERMA, UsbMaValue(mUsbDevicePowerState, mUsbTargetMa));
                usbinfomaDict.Add(Resources_iPodDevice.DEVICE_ACTUALMA, UsbMaValue(mUsbDeviceAttached, mUsbActualMa));
                return usbju;
            }
            catch (System.Exception ex)
            {
                DebugTrace(Resources_iPodDevice.error_unable_to_read_deviceusbPowerInfo + ex.Message, LogLevel.ccErrorLog);
                return null;
            }
        }
        #endregion IMG Members

        #region IDisposable Members

        /// <summary>
        /// Disposes each helper that was created. The fields are not cleared afterwards.
        /// </summary>
        public void Dispose()
        {
            if (mVolumeManager != null)
            {
                mVolumeManager.Dispose();
            }
            if (mBatteryManager != null)
            {
                mBatteryManager.Dispose();
            }
            if (mDeviceConfiguration != null)
            {
                mDeviceConfiguration.Dispose();
            }
        }
        #endregion

        #region IArtworkDeviceKeys Interface


        /// <summary>
        /// Passes only aKeyValue to WriteValue and reports true once that call returns. It throws
        /// if Connect has not created mDeviceConfiguration.
        /// </summary>
        internal bool SetValue(string bundleProvider, string aKeyToFind, string aKeyValue)
        {
            mDeviceConfiguration.WriteValue(aKeyValue);
            return true;
        }

        #endregion

    }
}
