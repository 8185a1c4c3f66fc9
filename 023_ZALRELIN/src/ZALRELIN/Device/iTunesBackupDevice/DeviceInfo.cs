/*
 * Presents a device that is backed by an iTunes backup as an IDeviceInfo whose fields are filled
 * from the backup manifest. Load wraps OnLoadWork in an AsyncTask. That work calls InitDeviceInfo,
 * which on its first run copies IMEI, display name, version, serial number and model from the
 * manifest when realInfo is set, fills the info dictionary and marks the state Synced, and then
 * raises Loaded. Members that concern a live connection, such as battery events and expected
 * interfaces, return fixed values or do nothing. OSVersionCode re-exposes the base string field as
 * a Version cut to major.minor.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class DeviceInfo : DeviceInfoField, IDeviceInfo, IMobileReadSync
    {
        private iTunesBackupDevice device;
        private DeviceNodeInfo deviceNode;

        protected DeviceInfoDictionary dict = new DeviceInfoDictionary();

        /// <summary>
        /// When false, InitDeviceInfo skips the manifest and fills only the fixed values.
        /// </summary>
        private bool realInfo = true;

        public DeviceInfo(iTunesBackupDevice device, bool realInfo)
        {
            this.device = device;
            this.deviceNode = new DeviceNodeInfo();
            this.Model = string.Empty;
            this.Manufacturer = string.Empty;
            // Goes through the Version-typed OSVersionCode below, so only major.minor of
            // device.Version is kept.
            this.OSVersionCode = device.Version;
            this.realInfo = realInfo;
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get { return DeviceNodeStatus.Unknown; }
        }

        public IDeviceNodeInfo DeviceNode
        {
            get { return this.deviceNode; }
        }

        public BatteryStatus BatteryStatus
        {
            get;
            private set;
        }

        public bool IsUnknown
        {
            get;
            private set;
        }

        public DeviceDriverInstallState DriverInstallState
        {
            get;
            set;
        }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return this.dict; }
        }

        /// <summary>
        /// Returns the current time on every read; no modification time is stored.
        /// </summary>
        public DateTime ModifiedTime
        {
            get { return DateTime.Now; }
        }

        public SyncState SyncState
        {
            get;
            private set;
        }

        public int SyncVersion
        {
            get;
            private set;
        }

        public MobilePlatformID OSPlatform
        {
            get { return MobilePlatformID.Undefined; }
            set
            {
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Mobile; }
        }

        #region IDeviceInfo Members
        public event SyncCompletedHandler Loaded;
        public event EventHandler Changed;
        /// <summary>
        /// Add and remove ignore the handler, so subscribers are never called from this class.
        /// </summary>
        public event BatteryNotifyEventHandler BatteryNotification
        {
            add
            {
            }
            remove
            {
            }
        }
        #endregion

        #region definationed members
        /// <summary>
        /// Hides the base string property with a Version view. The setter stores
        /// Version.ToString(2), so 7.0.4 becomes "7.0", and the getter parses that text back into a
        /// Version whose Build and Revision are -1. Assigning null throws NullReferenceException,
        /// and code that reads OSVersionCode through a DeviceInfoField reference sees the string
        /// instead.
        /// </summary>
        public new Version OSVersionCode
        {
            get
            {
                return new Version(base.OSVersionCode);
            }
            set
            {
                base.OSVersionCode = value.ToString(2); // major.minor
            }
        }
        #endregion

        public void LoadBaseInfo(DeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// Reports no expected interface: every out value is zeroed and the result is false.
        /// </summary>
        public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            classGuid = Guid.Empty;
            classId = 0;
            subClassId = 0;
            protId = 0;
            return false;
        }

        #region IMobileReadSync Members
        public IDeviceNodeInfo FindExpectInterface()
        {
            return null;
        }

        /// <summary>
        /// The task runs OnLoadWork with no extra argument and passes callback and userState
        /// through; the task is returned regardless of what Start reports.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, Object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null,
                callback, userState);
            bool ret = task.Start();
            return task;
        }
        #endregion

        #region Implement
        /// <summary>
        /// Loaded fires here, inside the task's work, before the work reports success by returning
        /// true.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, Object userState)
        {
            this.InitDeviceInfo();
            this.OnLoad(task.GetCompltedEventArgs(true));
            return true;
        }

        /// <summary>
        /// Splits a product type such as "iPhone3,1" at its first digit into a family and a
        /// "major,minor" pair, then maps known pairs to model names. The return value is the full
        /// name; simpleModel gets a shorter form when a case sets one and otherwise the same text.
        /// Example: "iPhone3,2" returns "iPhone 4 Verizon" with simpleModel "iPhone 4".
        /// </summary>
        private string ProductTypeToModel(string productType, out string simpleModel)
        {
            simpleModel = string.Empty;
            // The scan stops before the last character, so a digit in the final position only is
            // not seen, and the input comes back unchanged, as it also does when there is no
            // digit; "iPhone5" is returned as is. A null productType throws
            // NullReferenceException.
            for (int i = 0; i < productType.Length - 1; ++i)
            {
                char c = productType[i];
                if (Char.IsNumber(c))
                {
                    string family = productType.Substring(0, i);
                    string variant = string.Empty;
                    string[] arr = productType.Substring(i).Split(new char[] { ',' });
                    int nStep1 = 0;
                    int nStep2 = 0;
                    string format = "{0} {1}";
                    // With fewer than two comma-separated parts, variant stays empty and the result
                    // is just the prefix followed by a space.
                    if (arr.Length >= 2)
                    {
                        // A part that is not an integer leaves its step at 0, which selects the
                        // default branches where they exist; "iPhone0,1" gives "iPhone 0".
                        Int32.TryParse(arr[0], out nStep1);
                        Int32.TryParse(arr[1], out nStep2);
                        switch (family)
                        {
                            case "iPhone":
                                {
                                    switch (nStep1)
                                    {
                                        case 1:
                                            switch (nStep2)
                                            {
                                                case 1:
                                                    variant = "1G";
                                                    break;
                                                case 2:
                                                    variant = "3G";
                                                    break;
                                            }
                                            break;
                                        case 2:
                                            variant = "3GS";
                                            break;
                                        case 3:
                                            switch (nStep2)
                                            {
                                                case 1:
                                                default:
                                                    variant = "4";
                                                    break;
                                                case 2:
                                                    variant = "4 Verizon";
                                                    break;
                                                case 3:
                                                    variant = "4 CDMA";
                                                    break;
                                            }
                                            simpleModel = "4";
                                            break;
                                        case 4:
                                            switch (nStep2)
                                            {
                                                case 1:
                                                default:
                                                    variant = "4s";
                                                    break;
                                            }
                                            break;
                                        case 5:
                                            switch (nStep2)
                                            {
                                                case 2:
                                                default:
                                                    variant = "5";
                                                    break;
                                                case 3:
                                                    variant = "5c (GSM)";
                                                    simpleModel = "5c";
                                                    break;
                                                case 4:
                                                    variant = "5c";
                                                    break;
                                            }
                                            break;
                                        case 6:
                                            switch (nStep2)
                                            {
                                                case 1:
                                                    variant = "5s (GSM)";
                                                    simpleModel = "5s";
                                                    break;
                                                case 2:
                                                default:
                                                    variant = "5s";
                                                    break;
                                            }
                                            break;
                                        default:
                                            variant = string.Format("{0}", nStep1);
                                            break;
                                    }
                                    break;
                                }

                            // iPod names use only the first number: "iPod4,1" gives "iPod Touch
                            // 4G".
                            case "iPod":
                                variant = string.Format("Touch {0}G", nStep1);
                                break;
                            case "iPad":
                                switch (nStep1)
                                {
                                    case 1:
                                        variant = string.Empty;
                                        break;
                                    case 2:
                                        switch (nStep2)
                                        {
                                            case 1:
                                                variant = "2 (WiFi)";
                                                simpleModel = "2";
                                                break;
                                            case 2:
                                                variant = "2 (GSM)";
                                                simpleModel = "2";
                                                break;
                                            case 3:
                                                variant = "2 (CDMA)";
                                                simpleModel = "2";
                                                break;
                                            case 5:
                                                variant = "Mini";
                                                break;
                                        }
                                        break;
                                    case 3:
                                        switch (nStep2)
                                        {
                                            case 4:
                                                variant = "4";
                                                break;
                                            default:
                                                // Swaps the order so the variant comes first:
                                                // "iPad3,1" and "iPad3,3" both give "New iPad".
                                                format = "{1} {0}";
                                                variant = "New";
                                                break;
                                        }
                                        break;
                                    case 4:
                                        switch (nStep2)
                                        {
                                            case 1:
                                            default:
                                                format = "{0} {1}";
                                                variant = "Air";
                                                break;
                                            case 4:
                                                format = "{0} {1}";
                                                variant = "Mini2";
                                                simpleModel = "Mini2";
                                                break;
                                        }
                                        break;
                                    default:
                                        variant = string.Format("{0}", nStep1);
                                        break;
                                }
                                break;
                        }
                    }
                    // When a case set simpleModel, that short variant is formatted with the
                    // family; otherwise simpleModel repeats the full name. Families other than
                    // iPhone, iPod and iPad keep an empty variant, so "Watch1,1" gives "Watch "
                    // with a trailing space.
                    if (string.IsNullOrEmpty(simpleModel))
                    {
                        simpleModel = string.Format(format, family, variant);
                    }
                    else
                    {
                        simpleModel = string.Format(format, family, simpleModel);
                    }
                    return string.Format(format, family, variant);

                }
            }
            return productType;
        }

        private void InitDeviceInfo()
        {
            // Everything below runs only while the state is not yet Synced; the last line sets
            // that state, so a second load leaves the fields and the dictionary untouched.
            bool synced = (this.SyncState == SyncState.Synced);

            if (!synced)
            {
                if (this.realInfo)
                {
                    this.IMEI = this.device.BackupDiretoryInfo.MainFest.IMEI;
                    this.DisplayName = this.device.BackupDiretoryInfo.MainFest.DisplayName;

                    // Without lockdown data, OSVersion and SerialNumber stay unset and Model keeps
                    // the empty string set by the constructor.
                    if (this.device.BackupDiretoryInfo.MainFest.Lockdown != null)
                    {
                        this.OSVersion = device.BackupDiretoryInfo.MainFest.Lockdown.ProductVersion.ToString();
                        this.SerialNumber = device.BackupDiretoryInfo.MainFest.Lockdown.SerialNumber;
                        string model;
                        // Model receives the out value, which is the shorter name, while the full
                        // name returned by ProductTypeToModel stays in this local. For
                        // "iPhone6,1", Model becomes "iPhone 5s".
                        string simpleModel = ProductTypeToModel(device.BackupDiretoryInfo.MainFest.Lockdown.ProductType, out model);
                        this.Model = model;

                    }
                }
                // Runs whether or not realInfo is set, so any DisplayName read from the manifest
                // is replaced and the dictionary always records "iPhone".
                this.DisplayName = "iPhone";
                this.OSPlatform = MobilePlatformID.iPhoneOS;
                this.Manufacturer = "Apple";

                // Entries are snapshots of the current property values; properties no caller has
                // assigned before loading, such as PSN or Alias, are stored as null.
                this.dict.Add("ID", this.Id);
                this.dict.Add("PSN", this.PSN);
                this.dict.Add("DisplayName", this.DisplayName);
                this.dict.Add("CustomName", this.CustomName);
                this.dict.Add("Alias", this.Alias);
                this.dict.Add("Manufacturer", this.Manufacturer);
                this.dict.Add("SerialNumber", this.SerialNumber);
                this.dict.Add("OSVersion", this.OSVersion);
                this.dict.Add("IMEI", this.IMEI);
            }
            this.SyncState = SyncState.Synced;
        }

        private void OnLoad(SyncCompletedEventArgs e)
        {
            if (this.Loaded != null)
            {
                // Raises Loaded with the completion arguments; when there are no subscribers
                // nothing happens.
                this.Loaded(this, e);
            }
        }

        #endregion
        private void OnChanged(EventArgs e)
        {
            // Copies the delegate first, so a handler removed on another thread between the null
            // check and the call cannot cause a null invocation.
            EventHandler handler = this.Changed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

    }
}
