/*
 * Supplies device details for a BlackBerry backup connection: a dictionary of fixed defaults, an
 * Id read from the connection, and constant answers for icons, device node, driver state, platform
 * and sync support. Loading runs on an AsyncTask. Load builds the task through GetLoadTask and
 * starts it. The worker, OnLoadWork, calls InitDeviceInfo to set DisplayName from the connection
 * path and Manufacturer, then raises Loaded with a success result. OSVersionCode converts between
 * the base class's string value and a Version.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using ZALRELIN.Device;

    class DeviceInfo : DeviceInfoField, ZALRELIN.Device.IDeviceInfo, IMobileReadSync
    {
        private BlackBerryDevice device;
        /// <summary>
        /// DeviceInfoDict hands this dictionary out unchanged. The constructor fills it with fixed
        /// default entries.
        /// </summary>
        protected DeviceInfoDictionary dict;

        public DeviceInfo(BlackBerryDevice device)
        {
            dict = new DeviceInfoDictionary()
            {
                { "DisplayName", "BlackBerry" },
                { "CustomName", string.Empty },
                { "Alias", string.Empty },

                { "Manufacturer", "BlackBerry" },
                { "SerialNumber", "4df166bc66178f7d" },
            };

            this.device = device;
            // Model and Manufacturer start empty. Manufacturer becomes "BlackBerry" only after a
            // load has run InitDeviceInfo.
            this.Model = string.Empty;
            this.Manufacturer = string.Empty;
        }

        /// <summary>
        /// Does nothing, so the base info passed in is ignored. Id reads the connection's info
        /// directly instead.
        /// </summary>
        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
        }

        /// <summary>
        /// A backup is known by its file path (the connection's base info holds it as the Id); it
        /// has no serial number, icons, USB node or driver behind it.
        /// </summary>
        public string Id
        {
            // Requires device.Connection to be set. InitDeviceInfo checks Connection for null, but
            // this getter does not.
            get { return this.device.Connection.DeviceInfo.Id; }
        }

        public string PSN
        {
            get { return string.Empty; }
        }

        public string FriendlyName { get; set; }

        public string LargeIcon { get; set; }

        public string SmallIcon
        {
            get { return string.Empty; }
        }

        public bool IsUnknown
        {
            get { return false; }
        }

        public IDeviceNodeInfo DeviceNode
        {
            get { return null; }
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get { return DeviceNodeStatus.OK; }
        }

        public DeviceDriverInstallState DriverInstallState
        {
            get { return this.driverInstallState; }
            set { this.driverInstallState = value; }
        }

        /// <summary>
        /// Starts as Installed and changes only through the DriverInstallState setter.
        /// </summary>
        private DeviceDriverInstallState driverInstallState = DeviceDriverInstallState.Installed;

        public BatteryStatus BatteryStatus { get; private set; }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get { return dict; }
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

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Load returns a task that is already started. Callers that need to start the task
            // themselves use GetLoadTask.
            AsyncTask task = this.GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            // OnLoadWork is the work delegate. The callback and userState pass through to the
            // task.
            return new AsyncTask(this.OnLoadWork, null, callback, userState);
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            this.InitDeviceInfo();
            // OnLoadWork always reports success once InitDeviceInfo returns. If InitDeviceInfo
            // throws, Loaded is not raised from here.
            this.OnLoad(task.GetCompletedEventArgs(true));
            return true;
        }

        private void InitDeviceInfo()
        {
            if (this.device.Connection != null)
            {
                // Uses the backup file name without folder or extension; for example, a path
                // ending in "phone.bbb" gives "phone". With no connection, DisplayName keeps its
                // previous value.
                this.DisplayName = Path.GetFileNameWithoutExtension(this.device.Connection.Path);
            }

            this.Manufacturer = "BlackBerry";
        }

        public event SyncCompletedHandler Loaded;

        public event EventHandler Changed;

        private void OnLoad(SyncCompletedEventArgs e)
        {
            // The handler is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            SyncCompletedHandler handler = this.Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnChanged(EventArgs e)
        {
            EventHandler handler = this.Changed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool ContainsExpertInterface()
        {
            return false;
        }

        public MobilePlatformID OSPlatform
        {
            get { return MobilePlatformID.BlackBerry; }
            // The setter discards the value, so the platform is always BlackBerry.
            set { }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Incremental; }
        }

        public event BatteryNotifyEventHandler BatteryNotification
        {
            // Handlers passed to add are discarded, so subscribers never receive battery
            // notifications.
            add { }
            remove { }
        }

        public Version OSVersionCode
        {
            get
            {
                // A null or empty base string yields Version 0.0 instead of throwing.
                if (string.IsNullOrEmpty(base.OSVersionCode))
                {
                    return new Version();
                }

                return new Version(base.OSVersionCode);
            }

            set
            {
                base.OSVersionCode = value.ToString(2);
            }
        }
    }
}
