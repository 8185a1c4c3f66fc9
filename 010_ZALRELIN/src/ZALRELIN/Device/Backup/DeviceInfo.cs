/*
 * Holds the descriptive fields of a device stored as a backup, reading them from the backup
 * archive and writing them back as a property list. Load builds an AsyncTask around OnLoadWork,
 * which looks for "DeviceInfo.list" in the archive, parses it into an NSDictionary, keeps the raw
 * pairs in dict and deserializes the typed DeviceInfoContent members onto this object, then sets
 * SyncState and raises Loaded. Save runs OnSaveWork, which serializes the same DeviceInfoContent
 * members through the device's FileManager. Alias, icons, friendly name, PSN, path and times are
 * all read from or written to the shared BackupBaseInfo, not from the list file. OSPlatform is
 * hidden so that callers see MediaDevice, while OriginalOSPlatform keeps the stored platform.
 */
namespace ZALRELIN.Device.Backup
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using ZALRELIN.Device.Backup.Archive;
    using ZALRELIN.Device.Backup.Serialization;
    using ZALRELIN.Serialization;

    internal class DeviceInfo : DeviceInfoContent, IDeviceInfo, IMobileAssignable, IMobileReadSync, IMobileWriteSync, IBackupDeviceInfo
    {
        /// <summary>
        /// The same name is read from the archive on load and written through the FileManager on
        /// save.
        /// </summary>
        private const string DeviceInfoListFileName = "DeviceInfo.list";

        private BackupDevice device;
        private BackupBaseInfo baseInfo;

        public DeviceInfo(BackupDevice device, BackupBaseInfo baseInfo)
        {
            this.device = device;
            this.baseInfo = baseInfo;
            // Model and Manufacturer start as empty strings until Load or Assign fills them.
            Model = String.Empty;
            Manufacturer = String.Empty;
        }

        /// <summary>
        /// Base info is taken from the BackupBaseInfo given to the constructor; this method changes
        /// nothing.
        /// </summary>
        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// Any source that is not an IDeviceInfo is ignored without error. Scalar fields are
        /// overwritten one by one, then the key/value dictionary is rebuilt, and Changed is not
        /// raised.
        /// </summary>
        public virtual void Assign(object src)
        {
            IDeviceInfo srcEx = src as IDeviceInfo;
            if (srcEx == null)
                return;

            DisplayName = srcEx.DisplayName;
            CustomName = srcEx.CustomName;
            Manufacturer = srcEx.Manufacturer;
            Brand = srcEx.Brand;
            Model = srcEx.Model;
            Carrier = srcEx.Carrier;
            PhoneNumber = srcEx.PhoneNumber;
            SerialNumber = srcEx.SerialNumber;
            WiFiAddress = srcEx.WiFiAddress;
            IMEI = srcEx.IMEI;
            IMSI = srcEx.IMSI;
            // Another backup's OSPlatform always reads MediaDevice, so its stored platform is taken.
            base.OSPlatform = (srcEx is DeviceInfo) ? ((DeviceInfo)srcEx).OriginalOSPlatform : srcEx.OSPlatform;
            OSVersion = srcEx.OSVersion;
            OSVersionCode = srcEx.OSVersionCode;
            FirmwareVersion = srcEx.FirmwareVersion;
            ScreenSize = srcEx.ScreenSize;
            Language = srcEx.Language;
            Country = srcEx.Country;
            Baseband = srcEx.Baseband;
            Bootloader = srcEx.Bootloader;
            BatteryLevel = srcEx.BatteryLevel;
            HasRoot = srcEx.HasRoot;
            TimeZone = srcEx.TimeZone;

            // Clearing first means keys that exist only in the old data do not survive; the
            // dictionary object itself is kept, so a reference taken from DeviceInfoDict sees the
            // new pairs.
            dict.Clear();
            foreach (KeyValuePair<string, object> p in srcEx.DeviceInfoDict)
            {
                dict[p.Key] = p.Value;
            }
        }

#region IDeviceInfo members

        /// <summary>
        /// Raw key/value pairs from the list file; Assign refills this instance, while a load
        /// replaces it with a new one.
        /// </summary>
        protected DeviceInfoDictionary dict = new DeviceInfoDictionary();
        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return dict; }
        }

        public BatteryStatus BatteryStatus
        {
            get; private set;
        }

        /// <summary>
        /// A backup is not a USB device, so it has no device node to wait for.
        /// </summary>
        public IDeviceNodeInfo DeviceNode
        {
            get { return null; }
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get { return DeviceNodeStatus.Unknown; }
        }

        public string Alias
        {
            get { return this.baseInfo.Alias; }
        }

        public string SmallIcon
        {
            get { return this.baseInfo.SmallIcon; }
        }

        public string LargeIcon
        {
            get { return this.baseInfo.LargeIcon; }
        }

        public bool IsUnknown
        {
            get { return this.baseInfo.IsUnknown; }
        }

        string IDeviceBaseInfo.LargeIcon
        {
            get { return this.baseInfo.LargeIcon; }
            set { this.baseInfo.LargeIcon = value; }
        }

        public string FriendlyName
        {
            get { return this.baseInfo.FriendlyName; }
            set { this.baseInfo.FriendlyName = value; }
        }

        public string PSN
        {
            get { return this.baseInfo.PSN; }
        }

        /// <summary>
        /// A backup needs no driver; the state is kept as it is set.
        /// </summary>
        public DeviceDriverInstallState DriverInstallState
        {
            get; set;
        }

        public Version OSVersionCode
        {
            // The version is stored as text in the base class and parsed into a new Version on
            // every read.
            get { return new Version(base.OSVersionCode); }
            set
            {
                // ToString(2) keeps only major and minor, so setting 4.2.2 stores "4.2" and
                // reading it back gives 4.2.
                base.OSVersionCode = value.ToString(2);
            }
        }

#endregion

        #region IMobileReadSync

        /// <summary>
        /// Load starts the task at once; GetLoadTask returns the same kind of task unstarted, so a
        /// caller can start it itself.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(OnLoadWork, null, callback, userState); 
            return task;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // Load reads from the archive directly, while Save writes through the FileManager.
            IArchiveFileInfo f = device.Archive.GetFileInfo(DeviceInfoListFileName);
            if (f.Exists)
            {
                using (System.IO.Stream fs = f.OpenRead())
                {
                    // This local dict hides the field of the same name, so the field is reached
                    // through this.dict on the next line.
                    NSDictionary dict = NSDictionary.FromStream(fs);
                    // The field gets a new instance here, so a reference taken from DeviceInfoDict
                    // before the load keeps the old pairs.
                    this.dict = new DeviceInfoDictionary(dict);

                    PListSerializer serializer = new PListSerializer();
                    // Passing typeof(DeviceInfoContent) maps the plist keys onto that type's
                    // members of this object.
                    serializer.Deserialize(dict, this, typeof(DeviceInfoContent));
                }
                SyncState = SyncState.Complete;
            }
            else
                SyncState = SyncState.Unavailable;

            bool succeeded = SyncState == SyncState.Complete;
            // Loaded is raised from the worker before the result is returned, with success only
            // when SyncState is Complete.
            OnLoad(task.GetCompletedEventArgs(succeeded));
            return succeeded;
        }

        private void OnLoad(SyncCompletedEventArgs e)
        {
            if (Loaded != null)
            {
                Loaded(this, e);
            }
        }

        #endregion

        private void OnChanged(EventArgs e)
        {
            if (Changed != null)
            {
                Changed(this, e);
            }
        }

        #region IMobileWriteSync

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(OnSaveWork, null, callback, userState);

            task.Start();
            return task;
        }

        /// <summary>
        /// Any exception is traced and turned into false; saving never changes SyncState.
        /// </summary>
        private bool OnSaveWork(AsyncTask task, object userState)
        {
            try
            {
                return device.FileManager.SavePList(DeviceInfoListFileName,
                    typeof(DeviceInfoContent), this);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Save DeviceInfo Error: " + ex.Message);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Set only by the load work: Complete when the list file was read, Unavailable when it was
        /// absent.
        /// </summary>
        public SyncState SyncState
        {
            get; private set;
        }

        public int SyncVersion
        {
            get; private set;
        }

        public MobilePlatformID OriginalOSPlatform
        {
            get { return base.OSPlatform; }
            set { base.OSPlatform = value; }
        }

        /// <summary>
        /// Through a DeviceInfo reference the platform always reads MediaDevice and writes are
        /// dropped; the stored value stays reachable through OriginalOSPlatform.
        /// </summary>
        public new MobilePlatformID OSPlatform
        {
            get { return MobilePlatformID.MediaDevice; }
            set { }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
        }

        public event SyncCompletedHandler Loaded;

        public event EventHandler Changed;

        /// <summary>
        /// Handlers are neither stored nor called, since a backup reports no battery changes.
        /// </summary>
        public event BatteryNotifyEventHandler BatteryNotification
        {
            add { }
            remove { }
        }

        public string Path
        {
            get { return baseInfo.Path; }
            set { baseInfo.Path = value; }
        }

        public DateTime AddedTime
        {
            get { return baseInfo.AddedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return baseInfo.ModifiedTime; }
        }
    }
}
