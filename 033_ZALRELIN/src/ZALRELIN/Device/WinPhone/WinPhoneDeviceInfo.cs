/*
 * Presents a Windows Phone's identity to the device layer. Most identity properties read through
 * to the connection's DeviceInfo, and USB-only data comes through IUSBDeviceBaseInfo when the
 * connection provides it. The DeviceInfoField base holds the plain values that Load fills. Load
 * starts an AsyncTask whose work copies manufacturer, model, alias and display name from the
 * connection, then raises Loaded from inside that work. Platform and OS version are fixed at
 * WinPhone8 and 8.0, and battery notifications are not delivered.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;

    using ZALRELIN.Common;

    internal class DeviceInfo : DeviceInfoField, IDeviceInfo, IMobileReadSync
    {
        private WinPhoneBackupDevice device;

        /// <summary>
        /// Fixed entries returned as DeviceInfoDict; the load work does not update them from the
        /// connection.
        /// </summary>
        protected DeviceInfoDictionary dict = new DeviceInfoDictionary
        {
            { "DisplayName", "Window Phone" },
            { "CustomName", string.Empty },
            { "Alias", string.Empty },
            { "Manufacturer", "Microsoft" }
        };
        private SyncCompletedHandler loadedDelegate;
        private EventHandler changedDelegate;

        public DeviceInfo(WinPhoneBackupDevice device)
        {
            // Model and Manufacturer stay empty until a load. DisplayName and the IMEI field,
            // taken here from the connection's PSN, are available at once.
            this.device = device;

            this.Model = string.Empty;
            this.Manufacturer = string.Empty;
            DisplayName = device.Connection.DeviceInfo.DisplayName;
            IMEI = device.Connection.DeviceInfo.PSN;
        }

        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
        }

        public BatteryStatus BatteryStatus { get; private set; }

        /// <summary>
        /// Identity, names and icons are those of the connection the phone came on; the device
        /// node is the USB one when the connection has one.
        /// </summary>
        public string Id
        {
            get { return device.Connection.DeviceInfo.Id; }
        }

        public string FriendlyName
        {
            get { return device.Connection.DeviceInfo.FriendlyName; }
            set { device.Connection.DeviceInfo.FriendlyName = value; }
        }

        public string PSN
        {
            get { return device.Connection.DeviceInfo.PSN; }
        }

        public string LargeIcon
        {
            get { return device.Connection.DeviceInfo.LargeIcon; }
            set { device.Connection.DeviceInfo.LargeIcon = value; }
        }

        public string SmallIcon
        {
            get { return device.Connection.DeviceInfo.SmallIcon; }
        }

        public bool IsUnknown
        {
            get { return device.Connection.DeviceInfo.IsUnknown; }
        }

        public IDeviceNodeInfo DeviceNode
        {
            get
            {
                // A non-USB connection has no device node, so null is returned.
                IUSBDeviceBaseInfo usbInfo = device.Connection.DeviceInfo as IUSBDeviceBaseInfo;
                return usbInfo != null ? usbInfo.DeviceNode : null;
            }
        }

        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get
            {
                IUSBDeviceBaseInfo usbInfo = device.Connection.DeviceInfo as IUSBDeviceBaseInfo;
                // Unknown when the connection is not USB.
                return usbInfo != null ? usbInfo.ExpectInterfaceStatus : DeviceNodeStatus.Unknown;
            }
        }

        public DeviceDriverInstallState DriverInstallState { get; set; }

        public IDeviceInfoDictionary DeviceInfoDict
        {
            get
            {
                return this.dict;
            }
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // GetLoadTask returns the same task unstarted, for callers that start it themselves.
            AsyncTask task = this.GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            return new AsyncTask(this.OnLoadWork, null, callback, userState);
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // Fields are filled before Loaded fires, so handlers read the new values. The handlers
            // run inside the task's work, before the task itself completes.
            this.InitDeviceInfo();
            this.OnLoad(task.GetCompletedEventArgs(true));
            // Always reports success; only an exception can end this load otherwise.
            return true;
        }

        private void InitDeviceInfo()
        {
            this.Manufacturer = this.device.Connection.DeviceInfo.Manufacturer;
            this.Model = this.device.Connection.DeviceInfo.Model;
            this.Alias = this.device.Connection.DeviceInfo.Alias;
            // On Windows the connection's display name is used. Elsewhere the USB product name is
            // taken when the connection is USB, and the connection's own name is used whenever
            // DisplayName is then null or empty.
            if (OSUtils.IsWindows)
            {
                DisplayName = device.Connection.DeviceInfo.DisplayName;
            }
            else
            {
                IUSBDeviceBaseInfo usbInfo = this.device.Connection.DeviceInfo as IUSBDeviceBaseInfo;
                if (usbInfo != null)
                {
                    DisplayName = usbInfo.DeviceNode.Product;
                }

                if (string.IsNullOrEmpty(DisplayName))
                {
                    DisplayName = device.Connection.DeviceInfo.DisplayName;
                }
            }
        }

        private void OnLoad(SyncCompletedEventArgs e)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot lead to a null invocation.
            SyncCompletedHandler handler = this.loadedDelegate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnChanged(EventArgs e)
        {
            EventHandler handler = this.changedDelegate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool ContainsExpertInterface()
        {
            return false;
        }

        /// <summary>
        /// SyncState and SyncVersion have private setters that this class never calls, so they keep
        /// their default values.
        /// </summary>
        public SyncState SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        /// <summary>
        /// Hides the base OSPlatform: reads always give WinPhone8 and writes are dropped, while the
        /// base property can still be set through a DeviceInfoField reference.
        /// </summary>
        public MobilePlatformID OSPlatform
        {
            get
            {
                return MobilePlatformID.WinPhone8;
            }

            set
            {
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Info; }
        }

        public event SyncCompletedHandler Loaded
        {
            add { this.loadedDelegate += value; }
            remove { this.loadedDelegate -= value; }
        }

        public event EventHandler Changed
        {
            add { this.changedDelegate += value; }
            remove { this.changedDelegate -= value; }
        }

        /// <summary>
        /// Handlers are neither stored nor raised, so subscribing has no effect.
        /// </summary>
        public event BatteryNotifyEventHandler BatteryNotification {
            add { }
            remove { }
        }

        /// <summary>
        /// Hides the base string property with a Version. Reads always give 8.0, and any write
        /// stores "8.0" in the base string whatever value is passed.
        /// </summary>
        public Version OSVersionCode
        {
            get
            {
                return new Version("8.0");
            }

            set
            {
                base.OSVersionCode = "8.0";
            }
        }
    }

    /// <summary>
    /// Property bag for device identity. DeviceInfo fills some of these fields on load and hides
    /// OSPlatform and OSVersionCode with fixed values.
    /// </summary>
    [global::System.Reflection.Obfuscation]
    public class DeviceInfoField
    {
        public DeviceInfoField()
        {
        }

        public string DisplayName { get; set; }

        public string CustomName { get; set; }

        public string Alias { get; set; }

        public string Manufacturer { get; set; }

        public string Brand { get; set; }

        public string Model { get; set; }

        public string Carrier { get; set; }

        public string PhoneNumber { get; set; }

        public string SerialNumber { get; set; }

        public string WiFiAddress { get; set; }

        public string IMEI { get; set; }

        public string IMSI { get; set; }

        public MobilePlatformID OSPlatform { get; set; }

        public string OSVersion { get; set; }

        public string OSVersionCode { get; set; }

        public string FirmwareVersion { get; set; }

        public System.Drawing.Size ScreenSize { get; set; }

        public string Language { get; set; }

        public string Country { get; set; }

        public string Baseband { get; set; }

        public string Bootloader { get; set; }

        public string BatteryLevel { get; set; }

        public bool HasRoot { get; set; }

        public string TimeZone { get; set; }
    }
}
