using System;
using System.Collections.Generic;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// One iOS device by its UDID: whether the multiplexing daemon has it attached (watched
    /// through DeviceListener), its pair record, its lockdown values and its file service.
    /// </summary>
    public class AMDevice : IDisposable
    {
        private readonly string udid;
        private AMDeviceId id;
        private AMDeviceInfo info;
        private PairRecordData pairRecord;
        private AFCFileService fileService;
        private readonly Dictionary<AMDeviceResKey, object> resLocks = new Dictionary<AMDeviceResKey, object>();
        private readonly object syncObject = new object();

        public AMDevice(string udid)
        {
            this.udid = udid;
            DeviceListener.Attached += OnAttached;
            DeviceListener.Detached += OnDetached;
            id = DeviceListener.Devices.FindDevice(udid);
        }

        public event DeviceArriveEventHandler Arrived;

        public string UDID
        {
            get { return udid; }
        }

        /// <summary>
        /// The daemon's record of the device while it is attached, else null.
        /// </summary>
        public AMDeviceId Id
        {
            get { return id; }
        }

        public bool IsArrived
        {
            get { return id != null; }
        }

        public AMDeviceInfo Info
        {
            get
            {
                lock (syncObject)
                {
                    if (info == null)
                        info = new AMDeviceInfo(this);
                    return info;
                }
            }
        }

        public Session NewSession
        {
            get { return new Session(id); }
        }

        public AFCFileService FileService
        {
            get
            {
                lock (syncObject)
                {
                    if (fileService == null)
                        fileService = new AFCFileService(this);
                    return fileService;
                }
            }
        }

        /// <summary>
        /// The saved pair record of this device, read once; null when there is none.
        /// </summary>
        internal PairRecordData PairRecord
        {
            get
            {
                lock (syncObject)
                {
                    if (pairRecord == null)
                        pairRecord = UserPref.ReadPairRecord(udid);
                    return pairRecord;
                }
            }
        }

        public object GetResLock(AMDeviceResKey key)
        {
            lock (resLocks)
            {
                object resLock;
                if (!resLocks.TryGetValue(key, out resLock))
                {
                    resLock = new object();
                    resLocks[key] = resLock;
                }
                return resLock;
            }
        }

        public bool HavePairedRecord()
        {
            PairRecordData record = PairRecord;
            return record != null && record.CheckValidate();
        }

        /// <summary>
        /// Checks the pair record by starting (and stopping) a lockdown session under it.
        /// </summary>
        public LockdownErrorCode ValidatePair()
        {
            using (Session session = NewSession)
            {
                LockdownErrorCode result = session.Client.StartSession(PairRecord, true);
                if (result == LockdownErrorCode.Success)
                {
                    session.Client.StopSession();
                }
                return result;
            }
        }

        /// <summary>
        /// Drops the escrow bag from the saved pair record.
        /// </summary>
        public void InvalidEscrowBag()
        {
            PairRecordData record = PairRecord;
            if (record != null)
            {
                record.InvalidEscrowBag();
                UserPref.SavePairRecord(udid, record);
            }
        }

        /// <summary>
        /// Tells the device to forget this computer and deletes the saved pair record.
        /// </summary>
        public void Unpair()
        {
            PairRecordData record = PairRecord;
            if (record != null && IsArrived)
            {
                using (Session session = NewSession)
                {
                    session.Client.Unpair(record);
                }
            }
            UserPref.DeletePairRecord(udid);
            lock (syncObject)
            {
                pairRecord = null;
            }
        }

        /// <summary>
        /// Closes the file service connection and forgets the pair record read, so that the next
        /// use reads it again.
        /// </summary>
        public void DisConnect()
        {
            AFCFileService service = fileService;
            if (service != null)
            {
                service.Stop();
            }
            lock (syncObject)
            {
                pairRecord = null;
            }
        }

        public void SetUnArrived()
        {
            if (id != null)
            {
                id = null;
                OnArrived(false);
            }
        }

        private void OnAttached(AMDeviceListChangeEventArgs e)
        {
            if (string.Equals(e.Id.UDID, udid, StringComparison.OrdinalIgnoreCase))
            {
                id = e.Id;
                OnArrived(true);
            }
        }

        private void OnDetached(AMDeviceListChangeEventArgs e)
        {
            if (id != null && e.Id.Id == id.Id)
            {
                SetUnArrived();
            }
        }

        private void OnArrived(bool isArrived)
        {
            DeviceArriveEventHandler eh = Arrived;
            if (eh != null)
            {
                eh(this, new DeviceArriveEventArgs(isArrived));
            }
        }

        public void Dispose()
        {
            DeviceListener.Attached -= OnAttached;
            DeviceListener.Detached -= OnDetached;
            DisConnect();
            AFCFileService service = fileService;
            fileService = null;
            if (service != null)
            {
                service.Dispose();
            }
        }
    }

    /// <summary>
    /// The lockdown values of a device, read in one request under a session when the device is
    /// paired (without one, lockdown gives only its public values).
    /// </summary>
    public class AMDeviceInfo
    {
        private readonly AMDevice device;
        private NSDictionary values;

        public AMDeviceInfo(AMDevice device)
        {
            this.device = device;
        }

        public bool LoadInfo()
        {
            if (!device.IsArrived)
            {
                return false;
            }
            object value;
            LockdownErrorCode result = Query(null, out value);
            NSDictionary dict = value as NSDictionary;
            if (result == LockdownErrorCode.Success && dict != null)
            {
                values = dict;
                return true;
            }
            return false;
        }

        private LockdownErrorCode Query(string key, out object value)
        {
            using (Session session = device.NewSession)
            {
                LockdownClient client = session.Client;
                if (device.HavePairedRecord())
                {
                    client.StartSession(device.PairRecord, true);
                }
                LockdownErrorCode result = client.GetValue(null, key, out value);
                client.StopSession();
                return result;
            }
        }

        private string GetString(string key)
        {
            if (values == null)
            {
                LoadInfo();
            }
            return values == null ? null : values.TryGetString(key);
        }

        public string Model
        {
            get { return GetString("ProductType"); }
        }

        public string DeviceName
        {
            get { return GetString("DeviceName"); }
        }

        /// <summary>
        /// The iOS version; 0.0 while unknown.
        /// </summary>
        public Version ProductVersion
        {
            get
            {
                Version version;
                string text = GetString("ProductVersion");
                if (!string.IsNullOrEmpty(text) && Version.TryParse(text.IndexOf('.') < 0 ? text + ".0" : text, out version))
                {
                    return version;
                }
                return new Version(0, 0);
            }
        }

        /// <summary>
        /// The device's pictures in its own colours before the plain one: the large icon's name
        /// with "_" and the enclosure colour, then the front colour, put before its extension
        /// ("iPhone10,3.png" gives "iPhone10,3_1.png" for colour 1). Null without an icon.
        /// </summary>
        public string[] GetLargeIconWithColor(string largeIcon)
        {
            if (string.IsNullOrEmpty(largeIcon))
            {
                return null;
            }
            System.Collections.Generic.List<string> images = new System.Collections.Generic.List<string>();
            int dot = largeIcon.LastIndexOf('.');
            int slash = largeIcon.LastIndexOf('/');
            foreach (string key in new string[] { "DeviceEnclosureColor", "DeviceColor" })
            {
                string color = GetString(key);
                if (!string.IsNullOrEmpty(color) && dot > slash)
                {
                    string image = largeIcon.Substring(0, dot) + "_" + color + largeIcon.Substring(dot);
                    if (!images.Contains(image))
                        images.Add(image);
                }
            }
            images.Add(largeIcon);
            return images.ToArray();
        }

        /// <summary>
        /// Asked of the device each time: whether it is locked with a passcode now.
        /// </summary>
        public bool PasswordProtected
        {
            get
            {
                object value;
                return device.IsArrived && Query("PasswordProtected", out value) == LockdownErrorCode.Success && value is bool && (bool)value;
            }
        }
    }
}
