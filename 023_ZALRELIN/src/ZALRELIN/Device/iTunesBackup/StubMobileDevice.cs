/*
 * Presents an iTunes backup, held as an iTunesBackupProduct, through the same device interfaces a
 * connected device would use. StubMobileDevice reports identity fields read from the backup.
 * WMDDPV2OfflinePipe reads property-list files from the backup folder and copies files.
 * AddressbookSyncDevice loads the backup's address book into a ContactTable. Both sync paths build
 * a SyncAsyncResult around a private worker method, call Inner on it and return it, and the worker
 * sets SyncState. BeginCommit, BeginApply, BeginReset and BeginGetFile return null, and the
 * address book reports read-only access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WUL.WMD;
using ZALRELIN.Management;
using WUL;
using WMD.Management;
using System.Collections;
using System.Threading;
using ZALRELIN.Management.iTunesBackup;
using ZALRELIN.Device.iTunesBackup;

namespace ZALRELIN.Device.iTunesBackup
{
    /// <summary>
    /// Identity fields come from the DeviceInfoField base class; LoadDeviceInfo copies them into
    /// node_DeviceInfo, which DeviceInfo exposes.
    /// </summary>
    class StubMobileDevice : DeviceInfoField , IDevice , IModificationTracker
    {
        private iTunesBackupProduct itunesBackup;
        protected DeviceInfoTable node_DeviceInfo;
        /// <summary>
        /// When true, LoadDeviceInfo copies IMEI, serial number, OS version and model out of the
        /// backup's device info; when false, those fields keep whatever values they already had.
        /// </summary>
        private bool IsNudeDevice;

        public StubMobileDevice(iTunesBackupProduct product , bool isnude)
        {
            node_DeviceInfo = new DeviceInfoTable();
            IsNudeDevice = true;

            itunesBackup = product;
            Model = string.Empty;
            Manufacturer = string.Empty;

            // The FirmwareVersion setter keeps only major and minor, so the product's version must
            // be non-null with at least two components or Version.ToString(2) throws.
            FirmwareVersion = product.OSVersion;
            IsNudeDevice = isnude;
        }
        #region IDevice 成员

        public void Watch(SyncProgressCompletedHandler progressCompleted)
        {
        }

        public WUL.WMD.IBatteryStatus BatteryStatus
        {
            get ;
            private set;
        }

        public bool IsAvailable
        {
            get { return true; }
        }

        public string TwoLetterRegionName { get; set; }

        public WUL.WMD.IDictionary DeviceInfo
        {
            get { return node_DeviceInfo; }
        }

        public DateTime LastSyncDateTime
        {
            // Reports the current time on every read rather than a stored sync time.
            get { return DateTime.Now; }
        }

        public ISyncAsyncResult BeginSync(SyncCompletedHandler syncCompleted , object state)
        {
            // The worker handed to SyncAsyncResult is the private BeginSync overload below; this
            // public overload creates the result and calls Inner on it before returning it.
            SyncAsyncResult auyncResult = CreateSyncResult(syncCompleted, state);
            auyncResult.Inner();
            return auyncResult;
        }

        public SyncAsyncResult CreateSyncResult(SyncCompletedHandler syncCompleted, object state)
        {
            SyncAsyncResult auyncResult = new SyncAsyncResult(BeginSync, null, syncCompleted, state);
            return auyncResult;
        }

        /// <summary>
        /// Always returns true. It loads the device info and raises SyncCompleted with args made
        /// from CreateCompletedArgs(true), whatever was or was not loaded.
        /// </summary>
        private bool BeginSync(SyncAsyncResult asyncResult, object object2)
        {
            LoadDeviceInfo();
            OnSyncCompleted(asyncResult.CreateCompletedArgs(true));
            return true;
        }

        /// <summary>
        /// Splits a product-type string at its first digit into a prefix and a "major,minor" pair.
        /// It then picks a display subtype and an optional override type from fixed tables keyed by
        /// the prefix and the two numbers. The return value is always usestring formatted with the
        /// prefix and subtype. The out value uses the override when a branch set one, and subtype
        /// otherwise. Text with no digit before its last character comes back unchanged, with an
        /// empty out value.
        /// </summary>
        private string DeviceTypeTransfrom(string text, out string type)
        {
            type = string.Empty;
            int i = 0;
            // The bound stops before the last character, so a digit appearing only at the end, as
            // in "Abc7", is not found and the text comes back unchanged.
            while (i < text.Length - 1)
            {
                char c = text[i];

                if (char.IsNumber(c))
                {
                    string type1 = text.Substring(0, i);
                    string subtype = string.Empty;
                    // For "Abc3,1" the prefix is "Abc" and this part is "3,1", which splits into
                    // iphone1 3 and iphone2 1; a part with no comma, as in "Abc12", skips every
                    // table and leaves subtype empty.
                    string subversion = text.Substring(i);
                    string[] nums = subversion.Split(',');
                    int iphone1 = 0;
                    int iphone2 = 0;
                    string usestring = Localization.L.Default.Misc13942;

                    if (nums.Length >= 2)
                    {
                        // A number that fails to parse becomes 0 and is matched like any other
                        // value; an iphone1 of 0 reaches the outer default branches, which use "0"
                        // as the subtype in the first and third tables.
                        bool iphonebool1 = int.TryParse(nums[0], out iphone1);
                        bool iphonebool2 = int.TryParse(nums[1], out iphone2);
                        if (type1 != null)
                        {
                            // The prefix is compared against localized strings, so only an exact
                            // match selects a table; any other prefix keeps an empty subtype and
                            // the default usestring.
                            if (type1 == Localization.L.Default.Base1988)
                            {
                                // Inner cases without a matching minor number leave subtype empty;
                                // for example, major 1 with minor 3 matches neither inner case.
                                switch (iphone1)
                                {
                                    case 1:
                                        switch (iphone2)
                                        {
                                            case 1:
                                                subtype = Localization.L.Default.Base1742;
                                                break;
                                            case 2:
                                                subtype = Localization.L.Default.Base1772;
                                                break;
                                        }
                                        break;
                                    case 2:
                                        subtype = Localization.L.Default.Base1812;
                                        break;
                                    case 3:
                                        switch (iphone2)
                                        {
                                            case 2:
                                                subtype = Localization.L.Default.Acols17175;
                                                break;
                                            case 3:
                                                subtype = Localization.L.Default.Acols14166;
                                                break;
                                            default:
                                                subtype = Localization.L.Default.Acols18241;
                                                break;
                                        }
                                        // This assignment sits after the inner switch, so major 3
                                        // sets the override type for every minor number.
                                        type = Localization.L.Default.Acols18241;
                                        break;
                                    case 4:
                                        subtype = Localization.L.Default.Base1849;
                                        break;
                                    case 5:
                                        switch (iphone2)
                                        {
                                            case 3:
                                                subtype = Localization.L.Default.Misc16634;
                                                type = Localization.L.Default.Base9541;
                                                break;
                                            case 4:
                                                subtype = Localization.L.Default.Base9541;
                                                break;
                                            default:
                                                subtype = Localization.L.Default.Base1085;
                                                break;
                                        }
                                        break;
                                    case 6:
                                        switch (iphone2)
                                        {
                                            case 1:
                                                subtype = Localization.L.Default.Misc22328;
                                                type = Localization.L.Default.Base1074;
                                                break;
                                            default:
                                                subtype = Localization.L.Default.Base1074;
                                                break;
                                        }
                                        break;
                                    default:
                                        subtype = iphone1.ToString();
                                        break;
                                }
                            }
                            else if (type1 == Localization.L.Default.Cols13521)
                            {
                                // This table ignores the minor number and places the major number
                                // into a format string.
                                subtype = string.Format(Localization.L.Default.Base1709, iphone1);
                            }
                            else if (type1 == Localization.L.Default.Misc13780)
                            {
                                switch (iphone1)
                                {
                                    case 1:
                                        subtype = string.Empty;
                                        break;
                                    case 2:
                                        switch (iphone2)
                                        {
                                            case 1:
                                                subtype = Localization.L.Default.Misc14199;
                                                type = Localization.L.Default.Misc21184;
                                                break;
                                            case 2:
                                                subtype = Localization.L.Default.Misc21260;
                                                type = Localization.L.Default.Misc21184;
                                                break;
                                            case 3:
                                                subtype = Localization.L.Default.Base1854;
                                                type = Localization.L.Default.Misc21184;
                                                break;
                                            case 5:
                                                subtype = Localization.L.Default.Misc18296;
                                                break;
                                        }
                                        break;
                                    case 3:
                                        switch (iphone2)
                                        {
                                            case 4:
                                                subtype = Localization.L.Default.Acols18241;
                                                break;
                                            default:
                                                // usestring is replaced here, so this case formats
                                                // both results with a different format string from
                                                // the other cases.
                                                usestring = Localization.L.Default.Base9650;
                                                subtype = Localization.L.Default.Misc13606;
                                                break;
                                        }
                                        break;
                                    case 4:
                                        switch (iphone2)
                                        {
                                            case 4:
                                                usestring = Localization.L.Default.Misc13942;
                                                subtype = Localization.L.Default.Misc13692;
                                                type = Localization.L.Default.Misc13692;
                                                break;
                                            default:
                                                usestring = Localization.L.Default.Misc13942;
                                                subtype = Localization.L.Default.Base9672;
                                                break;
                                        }
                                        break;
                                    default:
                                        subtype = iphone1.ToString();
                                        break;
                                }
                            }
                        }
                    }
                    // usestring acts as a composite format with the prefix as argument 0 and
                    // either the override type or the subtype as argument 1.
                    if (string.IsNullOrEmpty(type))
                    {
                        type = string.Format(usestring, type1, subtype);
                    }
                    else
                    {
                        type = string.Format(usestring, type1, type);
                    }
                    // The return ignores any override type and always uses subtype, so the return
                    // value and the out value differ whenever a branch set type.
                    return string.Format(usestring, type1, subtype);
 
                }
                i++;
            }
            return text;
        }

        /// <summary>
        /// Runs its body only once: after the first call SyncState is Synced, so later syncs
        /// neither reload the fields nor add the same entries to node_DeviceInfo again.
        /// </summary>
        private void LoadDeviceInfo()
        {
            if (SyncState != SyncStatus.Synced)
            {
                if (IsNudeDevice)
                {
                    IMEI = itunesBackup.Backup.DeviceInfo.IMEI;
                    DisplayName = itunesBackup.Backup.DeviceInfo.DisplayName;
                    OSVersion = itunesBackup.Backup.DeviceInfo.Lockdown.ProductVersion.ToString();
                    SerialNumber = itunesBackup.Backup.DeviceInfo.Lockdown.SerialNumber;
                    string nude_name;
                    // The caller keeps only the out value, as Model, and discards the returned
                    // text.
                    string type = DeviceTypeTransfrom(itunesBackup.Backup.DeviceInfo.Lockdown.ProductType, out nude_name);
                    Model = nude_name;
                }
                DisplayName = Localization.L.Default.Base1988;
                ConnectionState = RemoteConnectionState.Connected;
                Manufacturer = Localization.L.Base.Misc20009;

                // These entries are what DeviceInfo exposes; the keys mix StandardDeviceInfoFields
                // constants with the literal names "UserDescription" and "IMEI".
                node_DeviceInfo.Add(StandardDeviceInfoFields.DeviceID, this.Id);
                node_DeviceInfo.Add(StandardDeviceInfoFields.Name, this.DisplayName);
                node_DeviceInfo.Add(StandardDeviceInfoFields.FriendlyName, CustomName);
                node_DeviceInfo.Add("UserDescription", Alias);
                node_DeviceInfo.Add(StandardDeviceInfoFields.Manufacturer, Manufacturer);
                node_DeviceInfo.Add(StandardDeviceInfoFields.SerialNumber, SerialNumber);
                node_DeviceInfo.Add(StandardDeviceInfoFields.OSVersion, OSVersion);
                node_DeviceInfo.Add("IMEI", IMEI);
            }
            SyncState = SyncStatus.Synced;
        }

        private void OnSyncCompleted(SyncCompletedEventArgs e)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate,
            // even if a handler unsubscribes in between.
            SyncCompletedHandler handler = SyncCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
#endregion

#region IModificationTracker 成员

        public SyncStatus SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        public RemoteConnectionState ConnectionState
        {
            // The getter always reports Offline, and the setter discards whatever it is given.
            get { return RemoteConnectionState.Offline; }
            set { }
        }

        public SyncKind Kind
        {
            get { return SyncKind.Device; }
        }

        public event SyncCompletedHandler SyncCompleted;

        public event EventHandler StatusChanged;

        public event BatteryStatusChangedHandler BatteryStatusChanged
        {
            // Handlers are neither stored nor called, so subscribing succeeds but no battery
            // notification is ever raised.
            add { }
            remove { }
        }

        public Version FirmwareVersion
        {
            // Each read parses OSVersionCode into a new Version; the setter keeps two components,
            // so 9.3.5 is stored as "9.3" and reads back as 9.3.
            get { return new Version(OSVersionCode); }
            set { OSVersionCode = value.ToString(2); }
        }

        #endregion

    }

    /// <summary>
    /// Items must be classes that implement ICloneable and have a parameterless constructor; item
    /// enumeration returns a LoadAsyncResult built with false, the caller's handler and state, and
    /// Inner is not called on it here.
    /// </summary>
    abstract class SyncTableEnumerable<T> : TableEnumerable<T> where T:class, ICloneable , new()
    {
        public SyncTableEnumerable()
        {
        }

        public ISyncAsyncResult BeginItemEnumerator(SyncItemCompletedHandler itemCompleted, object state)
        {
            return new LoadAsyncResult(false , itemCompleted , state);
        }
    }

    class WMDDPV2OfflinePipe : IOfflinePipe , IDeviceService 
    {
        private iTunesBackupProduct itunesBackup;
        private object locker = new object();

        public WMDDPV2OfflinePipe(iTunesBackupProduct product )
        {
            itunesBackup = product;
        }

        public T GetValue<T>(string path)
        {
            // Returns default(T) when the file is missing or deserialization yields null; a
            // non-null value of another type makes the cast throw InvalidCastException.
            object obj = GetValue(path, typeof(T));
            if (obj != null)
            {
                return (T)obj;
            }
            return default(T);
        }   

        /// <summary>
        /// The name is combined with the backup's folder path. Only opening and parsing the file
        /// happen under the lock, so concurrent reads of backup files take turns while
        /// deserialization runs outside it.
        /// </summary>
        public object GetValue(string name, Type type)
        {
            PropertyList l = null;
            System.Threading.Monitor.Enter(locker);
            try
            {
                FileInfo fInfo = new FileInfo(PathUtility.Combine(itunesBackup.Backup.BackupPath, name));
                if (fInfo.Exists)
                {
                    // OpenRead can still throw if the file disappears or cannot be read after the
                    // Exists check; the outer finally releases the lock in that case too.
                    Stream stream = fInfo.OpenRead();
                    try
                    {
                        l = PropertyList.LoadFile(stream);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Dispose();
                        }
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(locker);
            }
            if (l != null)
            {
                PropertyListSerializer s = new PropertyListSerializer();
                return s.Deserialize(l, type);
            }
            return null;
        }

        public ISyncAsyncResult BeginGetFile(string productKnownFolder, PortablePath localPath 
            , SyncCompletedHandler transferCompleted, object state)
        {
            return null;
        }

        public ISyncAsyncResult BeginPutFile(string productKnownFolder, PortableFile localPath, SyncCompletedHandler transferCompleted, object state)
        {
            // 256 * 1024 is 262,144, passed as XCopyAsync's size argument; the folder string is
            // wrapped in a LocalPath for it.
            SyncAsyncResult acpres = XCopyAsyncResult.XCopyAsync(new LocalPath(productKnownFolder), localPath 
                ,256 * 1024 , transferCompleted, state);
            acpres.Inner();
            return acpres;
        }

        public Stream OpenFile(string productKnownFolder, PipeFileMode fileMode, FileOptions options)
        {
             // Opens the folder argument directly as a file path with FileMode.Open, which
             // requests read-write access with no sharing and throws FileNotFoundException when
             // the file is absent.
             return File.Open( productKnownFolder , FileMode.Open );
        }
    }

    class AddressbookSyncDevice : IContactDevice, IDeviceService, ISyncReadDevice, IModificationTracker, ISyncWriteDevice
    {
        private iTunesBackupProduct product;
        private ContactTable table;

        public AddressbookSyncDevice(iTunesBackupProduct product)
        {
            this.product = product;
            // The table is given this device as its owner, and SyncVersion reads through to the
            // table.
            table = new ContactTable(this);
        }

        public ContactTable Table
        {
            get { return table; }
        }

        IContactTable IContactDevice.Table
        {
            get { return Table; }
        }

        public iTunesBackupProduct Product
        {
            get { return product; }
        }

        public SyncStatus SyncState { get; private set; }

        public int SyncVersion
        {
            get { return Table.SyncVersion; }
        }

        public SyncKind Kind
        {
            get { return SyncKind.Contacts; }
        }

        public ISyncAsyncResult BeginSync(SyncCompletedHandler syncCompleted, object state)
        {
            SyncAsyncResult asyncResult = CreateSyncResult(true, syncCompleted, state);
            asyncResult.Inner();
            return asyncResult;
        }

        public SyncAsyncResult CreateSyncResult(bool fullSync, SyncCompletedHandler syncCompleted, object state)
        {
            // LoadContacts is the worker, and fullSync is passed to it as the second argument.
            return new SyncAsyncResult(LoadContacts, fullSync, syncCompleted, state);
        }

        private bool LoadContacts(SyncAsyncResult asyncResult, object state)
        {
            SyncState = SyncStatus.Syncing;
            bool success = false;
            // Clearing first means a reload replaces the previously loaded contacts rather than
            // appending to them.
            Table.ListClear();
            string path = Product.Backup.AddressBookPath;
            // Firmware with major version 9 or higher reads AddressBookPathV9, so 9.3 uses the V9
            // path and 8.4 the original one.
            if (Product.Device.FirmwareVersion.Major >= 9)
            {
                path = Product.Backup.AddressBookPathV9;
            }
            AddressbookLoader loader = new AddressbookLoader(this, path);
            // The loader's outcome, as returned by Join, decides both the SyncState set below and
            // this method's return value.
            success = asyncResult.Join(loader);
            // AcceptChanges runs whether or not loading succeeded, so rows loaded before a failure
            // stay in the table as accepted rows.
            Table.AcceptChanges();
            if (success)
            {
                SyncState = SyncStatus.Synced;
            }
            else
            {
                SyncState = SyncStatus.Failed;
            }
            return success;
        }

        public ISyncAsyncResult BeginCommit(SyncCompletedHandler syncCompleted, object state)
        {
            return null;
        }

        public ISyncAsyncResult BeginApply(IChangeSet changes, SyncCompletedHandler syncCompleted, object state)
        {
            return null;
        }

        /// <summary>
        /// Matches BeginCommit, BeginApply and BeginReset, which all return null instead of a
        /// result.
        /// </summary>
        public SyncAccess Access
        {
            get { return SyncAccess.ReadOnly; }
        }

        public ISyncAsyncResult BeginReset(SyncCompletedHandler syncCompleted, object state)
        {
            return null;
        }
    }


}
