/*
 * Tracks an Android device's storage volumes, converts dates, durations, paths and rectangles,
 * reads APK versions, and installs and starts the on-device agent. AndroidStorage subscribes to
 * storage IQ events when constructed, sends storage queries through the terminal's packet manager
 * and rebuilds its three StorageInfo objects from each response; pushed mount-state changes update
 * volume states and raise StateChanged. ApkVersionInfo lazily loads version data either from an
 * APK file or from an adb query, and caches only a successful load. AgentInstaller compares the
 * embedded, installed and new packages and copies files between them. AgentLauncher ensures the
 * terminal is synced, runs the installer, then starts the agent over adb or through a storage
 * provider.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

namespace AndroidDevice
{
    #region AndroidStorage

    /// <summary>
    /// 终端的存储信息
    /// </summary>
    internal class AndroidStorage : ILanguageSupported, IStorage
    {
        /// <summary>
        /// XPath expression that selects a msg body element whose ns attribute is storageinfo.
        /// </summary>
        private const string StorageInfoBodyPath = "/msg/body[@ns='storageinfo']";

        /// <summary>
        /// Prefix joined to every localized name property below; it starts as a StringDef value and
        /// is replaced by LanguageEntry.GetKey after each sync response that carries storage info.
        /// </summary>
        internal string key;

        /// <summary>
        /// Owning terminal, used for DiskManager in CreateDir and for DeviceInfo.StorageName in the
        /// path properties.
        /// </summary>
        private AndroidTerminal m_Terminal;

        /// <summary>
        /// Taken from the terminal; the event subscription and every outgoing storage query go
        /// through this one manager.
        /// </summary>
        private IQPacketManager m_IQPacketManager;

        /// <summary>
        /// Set to Syncing when a query is sent, then to Complete or Failed by the response handler,
        /// and back to None by Reset.
        /// </summary>
        private SyncState m_SyncState;

        /// <summary>
        /// Incremented by Reset and by every successful response, so callers can tell that a newer
        /// snapshot exists.
        /// </summary>
        private int m_SyncVersion;

        /// <summary>
        /// Device memory volume, refreshed in place from memtotal and memavailable on every sync
        /// that carries storage info.
        /// </summary>
        private StorageInfo m_RootStorage;

        /// <summary>
        /// Exposed as InterStorage and tried first by GetStorageInfo; replaced with a new object on
        /// each sync rather than updated in place.
        /// </summary>
        private StorageInfo m_ExternalStorage;

        /// <summary>
        /// Exposed as SDStorage and updated in place, so it keeps its previous values whenever a
        /// sync response has no usable secondary path.
        /// </summary>
        private StorageInfo m_InernalStorage;

        /// <summary>
        /// Last known storage state; set from sdtotal during a sync and from mount-state events
        /// pushed by the device.
        /// </summary>
        private StorageState m_StorageState;

        #region Constructor

        /// <summary>
        /// Requires parent and parent.IQPacketManager to be non-null, because the handler
        /// registration dereferences both.
        /// </summary>
        public AndroidStorage (AndroidTerminal parent)
        {
            key = StringDef.String_27;

            m_Terminal = parent;

            // All three volumes exist from the start with zero sizes, so GetStorageInfo and the
            // storage properties return objects even before the first sync.
            m_RootStorage = new StorageInfo ();
            m_InernalStorage = new StorageInfo ();
            m_ExternalStorage = new StorageInfo ();

            m_IQPacketManager = parent.IQPacketManager;
            // Routes unsolicited storage IQ packets for this key to OnStorageIQEvent for the
            // lifetime of the object.
            m_IQPacketManager.EventRouter.AddIQEventHandler (StringDef.String_28, new TIQEventHandler (OnStorageIQEvent));
        }

        #region Private Methods

        /// <summary>
        /// Parses a pushed IQ element as a storage message, maps its media mount state to a
        /// StorageState and propagates a change to both secondary volumes.
        /// </summary>
        private void OnStorageIQEvent (object sender, XmlElement iq)
        {
            // A null element is ignored and leaves every state unchanged.
            if (iq == null)
            {
                return;
            }

            ZALRELIN.Device.Android.Protocols.Packets.MsgResponsePacket packet = new ZALRELIN.Device.Android.Protocols.Packets.MsgResponsePacket (iq, typeof (ZALRELIN.Device.Android.Protocols.Packets.StorageInfoMsgBody));
            ZALRELIN.Device.Android.Protocols.Packets.StorageInfoMsgBody body = (ZALRELIN.Device.Android.Protocols.Packets.StorageInfoMsgBody)packet.Body;
            if (body != null)
            {
                // Starts from the current state, so any mount state not listed below leaves the
                // stored state as it is.
                StorageState newState = m_StorageState;

                // mounted maps to StorageAvailable, shared to StorageMounted, unmounted to
                // StorageNormal.
                switch (body.media.state)
                {
                    case ZALRELIN.Device.Android.Protocols.Packets.MediaMountState.mounted:
                        newState = StorageState.StorageAvailable;
                        break;
                    case ZALRELIN.Device.Android.Protocols.Packets.MediaMountState.shared:
                        newState = StorageState.StorageMounted;
                        break;
                    case ZALRELIN.Device.Android.Protocols.Packets.MediaMountState.unmounted:
                        newState = StorageState.StorageNormal;
                        break;
                    default:
                        break;
                }

                // A shared state never updates the volumes or raises the event, yet it is still
                // stored below. Example: mounted then shared stores StorageMounted silently; a
                // following mounted differs from it, so both volumes become StorageAvailable and
                // StateChanged fires. The root volume is never touched here.
                if (m_StorageState != newState &&
                    body.media.state != ZALRELIN.Device.Android.Protocols.Packets.MediaMountState.shared)
                {
                    if (m_ExternalStorage != null)
                    {
                        m_ExternalStorage.State = newState;
                    }

                    if (m_InernalStorage != null)
                    {
                        m_InernalStorage.State = newState;
                    }

                    // Raised only after both volume states are written, so handlers see them
                    // already updated.
                    OnStateChanged ();
                }

                // Runs whether or not the event fired, including the shared case.
                m_StorageState = newState;
            }
        }

        private void OnStateChanged ()
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot cause a null invocation.
            var h = StateChanged;
            if (h != null)
            {
                h (this, EventArgs.Empty);
            }
        }

        #endregion

        #endregion

        #region ISynchronizable Members

        /// <summary>
        /// Forces the next Refresh to query the device again; the stored volume data is kept until
        /// that response arrives.
        /// </summary>
        internal void Reset ()
        {
            m_SyncState = SyncState.None;
            m_SyncVersion++;
        }

        /// <summary>
        /// 从终端获取存储信息
        /// </summary>
        /// <returns></returns>
        public AsyncOperation SyncFromDevice (TAsyncExecuteResult callback, object asyncState)
        {
            // Set before sending; only the response handler moves the state on to Complete or
            // Failed.
            m_SyncState = SyncState.Syncing;
            // The reply is handled by IQPacketManager_IQResponseReceived, while callback and
            // asyncState are passed through to the returned operation.
            return PacketRequests.SendStorageInfoQuery (m_IQPacketManager, new ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler (IQPacketManager_IQResponseReceived), callback, asyncState);
        }

        public AsyncOperation UnMountSDCardAsync (TAsyncExecuteResult callback, object state)
        {
            // No response handler is given, so the reply to this request does not change any
            // stored volume; callers learn the result only through the callback.
            AsyncOperation ar = PacketRequests.SendUnMountSDQuery (m_IQPacketManager, null, callback, state);
            return ar;
        }

        public AsyncOperation MountSDCardAsync (TAsyncExecuteResult callback, object state)
        {
            AsyncOperation ar = PacketRequests.SendMountSDQuery (m_IQPacketManager, null, callback, state);
            return ar;
        }

        /// <summary>
        /// Rebuilds the volume objects from a storage info response and records whether the sync
        /// completed.
        /// </summary>
        private void IQPacketManager_IQResponseReceived (object sender, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs e)
        {
            // Error and timeout replies mark the sync Failed and leave all stored data and
            // SyncVersion untouched.
            if (e.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
            {
                ZALRELIN.Device.Android.Protocols.Packets.StorageInfoResponse response = e.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.StorageInfoResponse> ();
                // A response without storageinfo still counts as Complete below, but nothing is
                // updated.
                if (response.storageinfo != null)
                {
                    // A positive sdtotal means available storage; for example sdtotal 0 gives
                    // StorageNormal, and that state is stamped into every volume updated below.
                    if (response.storageinfo.sdtotal > 0)
                    {
                        m_StorageState = StorageState.StorageAvailable;
                    }
                    else
                    {
                        m_StorageState = StorageState.StorageNormal;
                    }
                    // The root volume is always refreshed first, with a fixed StringDef path and
                    // writability false.
                    m_RootStorage.Update (StorageType.kStorageInernal, response.storageinfo.memtotal, response.storageinfo.memavailable, StringDef.String_3, m_StorageState, false);

                    // A fresh object is used so that anyone holding the previous InterStorage
                    // reference keeps the old snapshot.
                    StorageInfo externalStorage = new StorageInfo ();
                    // Four layouts follow. Both paths writable: external from the sd fields, SD
                    // from the sdext fields. Only path writable: the same, but SD only when
                    // sdextpath is non-empty. Only sdextpath writable: roles swap, external from
                    // sdext fields and SD from sd fields when path is non-empty. Neither writable:
                    // external becomes a copy of root.
                    if (response.storageinfo.pathcanwrite == true)
                    {
                        if (response.storageinfo.sdextpathcanwrite == true)
                        {
                            externalStorage.Update (StorageType.kStorageExternal, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, m_StorageState, response.storageinfo.pathcanwrite);
                            m_ExternalStorage = externalStorage;
                            m_InernalStorage.Update (StorageType.kStorageSDCard, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, m_StorageState, response.storageinfo.sdextpathcanwrite);
                        }
                        else
                        {
                            externalStorage.Update (StorageType.kStorageExternal, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, m_StorageState, response.storageinfo.pathcanwrite);
                            m_ExternalStorage = externalStorage;

                            // With an empty sdextpath the SD volume keeps the values from the
                            // previous sync, or zeros if none arrived.
                            if (!string.IsNullOrEmpty (response.storageinfo.sdextpath))
                            {
                                m_InernalStorage.Update (StorageType.kStorageSDCard, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, m_StorageState, response.storageinfo.sdextpathcanwrite);
                            }
                        }
                    }
                    else
                    {
                        if (response.storageinfo.sdextpathcanwrite == true)
                        {
                            externalStorage.Update (StorageType.kStorageExternal, response.storageinfo.sdexttotal, response.storageinfo.sdextavail, response.storageinfo.sdextpath, m_StorageState, response.storageinfo.sdextpathcanwrite);
                            m_ExternalStorage = externalStorage;

                            if (!string.IsNullOrEmpty (response.storageinfo.path))
                            {
                                m_InernalStorage.Update (StorageType.kStorageSDCard, response.storageinfo.sdtotal, response.storageinfo.sdavailable, response.storageinfo.path, m_StorageState, response.storageinfo.pathcanwrite);
                            }
                        }
                        else
                        {
                            // Use Default External StoragePath
                            m_ExternalStorage = new StorageInfo (StorageType.kStorageExternal, m_RootStorage);
                            // The copy constructor takes sizes, path and writability from root but
                            // no state; these lines then override the path, mark it writable and
                            // force StorageAvailable even when sdtotal was 0.
                            m_ExternalStorage.StoragePath = StringDef.String_4;
                            m_ExternalStorage.CanWrite = true;
                            m_ExternalStorage.State = StorageState.StorageAvailable;
                        }
                    }

                    // The key is recomputed only after the volume layout is known.
                    key = LanguageEntry.GetKey (this);
                }

                // Bumped for every response-type reply, including one with no storageinfo.
                ++m_SyncVersion;
                m_SyncState = SyncState.Complete;
            }
            else
            {
                m_SyncState = SyncState.Failed;
            }
        }

        /// <summary>
        /// Probes writability by creating a uniquely named folder under the volume path and
        /// deleting it recursively; returns true only when creation succeeded, and false for an
        /// empty path.
        /// </summary>
        private bool CreateDir (IStorageInfo storage)
        {
            if (!string.IsNullOrEmpty (storage.StoragePath))
            {
                // A new GUID name keeps the probe folder from colliding with anything already on
                // the device.
                Guid guid = Guid.NewGuid ();
                string tempPath = guid.ToString ();

                string destDir = m_Terminal.DiskManager.FileSystem.Combine (storage.StoragePath, tempPath);
                if (m_Terminal.DiskManager.NewDir (destDir))
                {
                    m_Terminal.DiskManager.DeleteFolder (destDir, true);
                    return true;
                }

                return false;
            }

            return false;
        }

        #endregion

        #region IStorage Members

        /// <summary>
        /// Blocks the caller: queries the device only when the last sync is not Complete (None,
        /// Syncing or Failed), waits, then reports whether the handler recorded Complete.
        /// </summary>
        public bool Refresh ()
        {
            if (SyncState != SyncState.Complete)
            {
                // No callback is needed because the result is read from SyncState after the wait.
                AsyncOperation operation = SyncFromDevice (null, AsyncRun.Normal);
                operation.Wait ();
            }
            return (SyncState == SyncState.Complete);
        }

        /// <summary>
        /// 当前使用的存储信息
        /// </summary>
        public IStorageInfo GetStorageInfo (long size)
        {
            // Order is external, then SD, then root. External needs Available at least size, SD
            // strictly more. Example with size 100: external 100 is chosen; external 50 and SD 100
            // gives root, even though root may also be too small.
            if (m_ExternalStorage.Available >= size)
            {
                return m_ExternalStorage;
            }
            else if (m_InernalStorage.Available > size)
            {
                return m_InernalStorage;
            }

            return m_RootStorage;
        }

        public SyncState SyncState
        {
            get
            {
                return m_SyncState;
            }
        }

        /// <summary>
        /// Compare with an earlier value to detect a newer storage snapshot.
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return m_SyncVersion;
            }
        }

        public DeviceFeature Feature
        {
            get
            {
                return DeviceFeature.Storage;
            }
        }

        public IStorageInfo RootStorage
        {
            get
            {
                return m_RootStorage;
            }
        }

        /// <summary>
        /// Returns the object built as the external volume during sync, which holds the sdext data
        /// when only that path is writable.
        /// </summary>
        public IStorageInfo InterStorage
        {
            get
            {
                return m_ExternalStorage;
            }
        }

        /// <summary>
        /// Returns the object updated with the kStorageSDCard data during sync.
        /// </summary>
        public IStorageInfo SDStorage
        {
            get
            {
                return m_InernalStorage;
            }
        }

        public event EventHandler StateChanged;

        #endregion

        #region ILanguageSupported Members

        /// <summary>
        /// Unlike the properties below, this one has no key prefix; it formats the device's storage
        /// name into a StringDef pattern.
        /// </summary>
        public string RootStoragePath
        {
            get
            {
                return string.Format (StringDef.String_14, m_Terminal.DeviceInfo.StorageName);
            }
        }

        /// <summary>
        /// Prefix plus a pattern filled with the device's storage name, so it changes when either
        /// the key or the device info changes.
        /// </summary>
        public string InterStoragePath
        {
            get
            {
                return key + string.Format (StringDef.String_5, m_Terminal.DeviceInfo.StorageName);
            }
        }

        /// <summary>
        /// Prefix plus a fixed suffix; like the following names, it changes only when key is
        /// recomputed after a sync.
        /// </summary>
        public string SDStoragePath
        {
            get
            {
                return key + StringDef.String_6;
            }
        }

        public string MemFullName
        {
            get
            {
                return key + StringDef.String_7;
            }
        }

        public string SDCardFullName
        {
            get
            {
                return key + StringDef.String_8;
            }
        }

        public string InterStorageFullName
        {
            get
            {
                return key + StringDef.String_9;
            }
        }

        public string TF1FullName
        {
            get
            {
                return key + StringDef.String_10;
            }
        }

        public string TF2FullName
        {
            get
            {
                return key + StringDef.String_11;
            }
        }

        public string HDFullName
        {
            get
            {
                return key + StringDef.String_12;
            }
        }

        public string HiddenFullName
        {
            get
            {
                return key + StringDef.String_13;
            }
        }

        public string OtherFullName
        {
            get
            {
                return key + StringDef.String_15;
            }
        }

        #endregion
    }

    #endregion

    #region StorageInfo

    /// <summary>
    /// 存储空间定义
    /// </summary>
    public class StorageInfo : IStorageInfo
    {
        /// <summary>
        /// Holds one volume's sizes, path, type, state and writability; sizes are set only through
        /// Update or the copy constructor.
        /// </summary>
        private long mTotalStorageSpace;

        private long mAvailableSpace;

        /// <summary>
        /// Derived once in Update and copied by the copy constructor; it is not recomputed when
        /// other fields change.
        /// </summary>
        private long mUsedSpace;

        private string mStoragePath;

        private StorageType m_StorageType;

        private StorageState m_State;

        /// <summary>
        /// Writability as reported by the device, or set directly by AndroidStorage for the default
        /// external path.
        /// </summary>
        private bool canWrite;

        #region Constructor

        /// <summary>
        /// Leaves every size at zero, path null and type and state at their defaults.
        /// </summary>
        public StorageInfo ()
        {
        }

        /// <summary>
        /// Copies sizes, path and writability from device but leaves State at its default; device
        /// must be non-null.
        /// </summary>
        public StorageInfo (StorageType type, StorageInfo device)
        {
            m_StorageType = type;
            mTotalStorageSpace = device.mTotalStorageSpace;
            mAvailableSpace = device.mAvailableSpace;
            mUsedSpace = device.mUsedSpace;
            mStoragePath = device.mStoragePath;
            canWrite = device.canWrite;
        }

        #endregion

        #region IStorageInfo Members

        /// <summary>
        /// Negative sizes are clamped to zero before Used is derived. Example: total 1000 and
        /// available -5 store 0 available and 1000 used; the difference itself is not clamped, so
        /// available 150 with total 100 gives Used -50.
        /// </summary>
        public void Update (StorageType type, long totalSize, long availableSize, string path, StorageState state, bool canWrite)
        {
            m_StorageType = type;
            mTotalStorageSpace = Math.Max (0, totalSize);
            mAvailableSpace = Math.Max (0, availableSize);
            mUsedSpace = mTotalStorageSpace - mAvailableSpace;
            mStoragePath = path;
            m_State = state;
            this.canWrite = canWrite;
        }

        /// <summary>
        /// 存储空间总量
        /// </summary>
        public long Total
        {
            get
            {
                return mTotalStorageSpace;
            }
        }

        /// <summary>
        /// 可用空间大小
        /// </summary>
        public long Available
        {
            get
            {
                return mAvailableSpace;
            }
        }

        /// <summary>
        /// 已用空间大小
        /// </summary>
        public long Used
        {
            get
            {
                return mUsedSpace;
            }
        }

        public StorageType StorageType
        {
            get
            {
                return m_StorageType;
            }
        }

        /// <summary>
        /// Setters exist so AndroidStorage can adjust a copied volume and apply pushed mount
        /// states.
        /// </summary>
        public string StoragePath
        {
            get
            {
                return mStoragePath;
            }
            set
            {
                mStoragePath = value;
            }
        }

        public StorageState State
        {
            get
            {
                return m_State;
            }
            set
            {
                m_State = value;
            }
        }

        public bool CanWrite
        {
            get
            {
                return canWrite;
            }
            set
            {
                canWrite = value;
            }
        }

        #endregion
    }

    #endregion

    #region AndroidHelper

    /// <summary>
    /// Common tools for datetime, size and so on.
    /// </summary>
    internal static class AndroidHelper
    {
        /// <summary>
        /// Unix epoch in UTC, the base of every conversion below.
        /// </summary>
        private static readonly DateTime EpochBegin = new DateTime (1970, 1, 1, 0, 0, 0, 0, System.Globalization.CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);

        #region String Extension

        /// <summary>
        /// 改变首字符语言的大小写
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ToUpperCase (string s)
        {
            if (!string.IsNullOrEmpty (s))
            {
                if (char.IsLower (s [0]))
                {
                    StringBuilder last = new StringBuilder (s);
                    last [0] = char.ToUpper (s [0]);
                    return last.ToString ();
                }
            }

            return s;
        }

        #endregion

        #region DateTime Extension

        /// <summary>
        /// 获取毫秒数
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ConvertEpoch (DateTime dateTime)
        {
            // DateTime.MinValue is a sentinel that maps to 0; other values are converted to UTC
            // first, so 1970-01-01 00:00:01 UTC gives 1000.
            if (dateTime.Equals (DateTime.MinValue) == false)
            {
                dateTime = dateTime.ToUniversalTime ();
                DateTime epochBegin = AndroidHelper.EpochBegin;
                return (long)dateTime.Subtract (epochBegin).TotalMilliseconds;
            }
            return 0;
        }

        /// <summary>
        /// Treats values above 0 and up to 9999999999 as seconds; larger or negative values are
        /// taken as milliseconds.
        /// </summary>
        public static DateTime ConvertLocalTime (double dateInMilliseconds)
        {
            if (dateInMilliseconds != 0)
            {
                // Example: 1600000000 is scaled to 1600000000000 milliseconds before conversion,
                // while 1600000000000 is used as is.
                if ((dateInMilliseconds <= 9999999999.0) && (dateInMilliseconds > 0))
                {
                    dateInMilliseconds = dateInMilliseconds * 1000;
                }
                DateTime epochBegin = AndroidHelper.EpochBegin;

                // Values past the end of year 9999 would overflow AddMilliseconds, so they return
                // MinValue instead; zero returns MinValue too.
                if (new DateTime (9999, 12, 31, 23, 59, 59).Subtract (epochBegin).TotalMilliseconds >= dateInMilliseconds)
                {
                    return epochBegin.AddMilliseconds (dateInMilliseconds).ToLocalTime ();
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Seconds-only counterpart with no unit guessing; zero or values past year 9999 return
        /// MinValue.
        /// </summary>
        public static DateTime ConvertLocalTimeFromSeconds (double dateInSeconds)
        {
            if (dateInSeconds != 0)
            {
                DateTime epochBegin = AndroidHelper.EpochBegin;
                if (new DateTime (9999, 12, 31, 23, 59, 59).Subtract (epochBegin).TotalSeconds >= dateInSeconds)
                {
                    return epochBegin.AddSeconds (dateInSeconds).ToLocalTime ();
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// 获取时间差
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long ConvertEpochSecond (DateTime dateTime)
        {
            // MinValue again maps to 0; the fractional part of the seconds is truncated by the
            // cast.
            if (dateTime.Equals (DateTime.MinValue) == false)
            {
                dateTime = dateTime.ToUniversalTime ();
                DateTime epochBegin = AndroidHelper.EpochBegin;
                return (long)dateTime.Subtract (epochBegin).TotalSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Values above 9999999999 are assumed to be milliseconds and reduced to seconds, dropping
        /// the sub-second part; smaller ones are taken as seconds. Example: 1600000000123 becomes
        /// 1600000000.
        /// </summary>
        public static DateTime ConvertLocalTime (long dateInMilliseconds)
        {
            if (dateInMilliseconds != 0)
            {
                try
                {
                    if (dateInMilliseconds > 9999999999)
                    {
                        dateInMilliseconds = dateInMilliseconds / 1000;
                    }
                    DateTime epochBegin = AndroidHelper.EpochBegin;
                    DateTime result = epochBegin.AddSeconds (dateInMilliseconds);

                    return result.ToLocalTime ();
                }
                catch (ArgumentOutOfRangeException) // not seconds
                {
                    DateTime epochBegin = AndroidHelper.EpochBegin;
                    return epochBegin.AddMilliseconds (dateInMilliseconds).ToLocalTime ();
                }
            }

            return DateTime.MinValue;
        }

        #endregion

        #region TimeSpan Extension

        /// <summary>
        /// Accepts only P followed by an integer and ending in S or D: P30S gives 30 seconds and
        /// P2D two days. PT30S fails int.Parse on T30 and, like any other form, yields
        /// TimeSpan.Zero.
        /// </summary>
        public static TimeSpan ParseDuration (string duration)
        {
            try
            {
                // The length check rejects PS and PD, which would leave an empty number.
                if (!string.IsNullOrEmpty (duration) && duration[0] == 'P' && duration.Length > 2)
                {
                    switch (duration[duration.Length - 1])
                    {
                        case 'S':
                            return TimeSpan.FromSeconds (int.Parse (duration.Substring (1, duration.Length - 2)));
                        case 'D':
                            return TimeSpan.FromDays (int.Parse (duration.Substring (1, duration.Length - 2)));
                    }
                }
            }
            catch (Exception)
            {
            }

            return TimeSpan.Zero;
        }

        public static string ToDurationString (TimeSpan span)
        {
            // Zero, MinValue and MaxValue have no string form and produce null.
            if (span == TimeSpan.Zero || span == TimeSpan.MinValue || span == TimeSpan.MaxValue)
            {
                return null;
            }

            // A day or more is written as whole days rounded up, so 1.2 days gives 2; shorter
            // spans use total seconds, so half a day gives 43200.
            if (span.TotalDays >= 1)
            {
                return string.Format (System.Globalization.NumberFormatInfo.InvariantInfo, StringDef.String_358, Math.Ceiling (span.TotalDays));
            }

            return string.Format (System.Globalization.NumberFormatInfo.InvariantInfo, StringDef.String_357, span.TotalSeconds);
        }

        #endregion

        #region Size Extension

        /// <summary>
        /// Width and height are formatted with invariant number formatting into a StringDef
        /// pattern.
        /// </summary>
        public static string ConvertSize (Size s)
        {
            return string.Format (System.Globalization.NumberFormatInfo.InvariantInfo, StringDef.String_345, s.Width, s.Height);
        }

        #endregion

        #region Path Extension

        /// <summary>
        /// Only forward slashes count. /a/b gives /a and /a/ gives /a; /a and a slash-free name
        /// give an empty string because the index must be above 0.
        /// </summary>
        public static string GetParent (string path)
        {
            if (!string.IsNullOrEmpty (path))
            {
                int index = path.LastIndexOf ('/');
                if (index > 0)
                {
                    return path.Substring (0, index);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Normalizes backslashes, then joins with exactly one boundary separator: a/ plus /b gives
        /// a/b, a/ plus b gives a/b, and when neither side has a slash the StringDef separator is
        /// inserted.
        /// </summary>
        public static string Combine (string parent, string child)
        {
            parent = UnixStylePath (parent);
            child = UnixStylePath (child);

            // An empty parent returns the child and an empty child returns the parent, both
            // already normalized.
            if (!string.IsNullOrEmpty (parent))
            {
                if (!string.IsNullOrEmpty (child))
                {
                    if (parent[parent.Length - 1] != '/'
                        && child[0] != '/')
                    {
                        return parent + StringDef.String_3 + child;
                    }

                    if ((parent[parent.Length - 1] == '/' && child[0] == '/'))
                    {
                        return (parent.Substring (0, parent.Length - 1) + child);
                    }

                    return parent + child;
                }
                else
                {
                    return parent;
                }
            }
            else
            {
                return child;
            }
        }

        /// <summary>
        /// Null and empty strings are returned unchanged.
        /// </summary>
        public static string UnixStylePath (string s)
        {
            if (!string.IsNullOrEmpty (s))
            {
                return s.Replace ('\\', '/');
            }

            return s;
        }
        #endregion

        #region Rectangle Extension

        /// <summary>
        /// Fits a view of w by h inside r. Example: r 100 by 100, w 200, h 100, keepAspect and
        /// offset: scale 2, width 100, height 50, giving (0, 25, 100, 50). Without center and
        /// without a needed adjustment, w and h are used as given.
        /// </summary>
        public static Rectangle GetScaledRectangle (Rectangle r, int w, int h, bool center, bool keepAspect, bool offsetSourceRect)
        {
            int viewWidth = w;
            int viewHeight = h;

            int baseWidth = r.Width;
            int baseHeight = r.Height;

            // Adjustment is needed only with keepAspect when the view exceeds the base in either
            // dimension.
            bool needAdjust = keepAspect && (viewWidth > baseWidth || viewHeight > baseHeight);
            if (center || needAdjust)
            {
                // Non-positive view dimensions, or keepAspect off while centering, fall back to
                // the base size.
                if (keepAspect && viewWidth > 0 && viewHeight > 0)
                {
                    double viewScale = (double)viewWidth / (double)viewHeight;
                    // The longer view side is fitted first and the other side shrunk to the base
                    // if it still overflows.
                    if (viewWidth > viewHeight)
                    {
                        viewWidth = baseWidth;
                        viewHeight = (int)(baseWidth / viewScale);

                        if (viewHeight > baseHeight)
                        {
                            viewHeight = baseHeight;
                            viewWidth = (int)(baseHeight * viewScale);
                        }
                    }
                    else
                    {
                        viewHeight = baseHeight;
                        viewWidth = (int)(baseHeight * viewScale);

                        if (viewWidth > baseWidth)
                        {
                            viewWidth = baseWidth;
                            viewHeight = (int)(baseWidth / viewScale);
                        }
                    }
                }
                else
                {
                    viewWidth = baseWidth;
                    viewHeight = baseHeight;
                }
            }

            // Zero dimensions are raised to 1; negative values pass through.
            viewWidth = viewWidth == 0 ? 1 : viewWidth;
            viewHeight = viewHeight == 0 ? 1 : viewHeight;

            if (offsetSourceRect)
            {
                // Centers inside r; a view larger than the base gives negative offsets.
                return new Rectangle (r.Left + (baseWidth - viewWidth) / 2, r.Top + (baseHeight - viewHeight) / 2, viewWidth, viewHeight);
            }
            else
            {
                return new Rectangle (r.Left, r.Top, viewWidth, viewHeight);
            }
        }

        #endregion

        #region IQResponseType Extension

        /// <summary>
        /// Maps response to Success, error to Failed and timeout to Timeout; any other value stays
        /// Unfinished.
        /// </summary>
        public static ExecuteResultType ToExecuteResultType (ZALRELIN.Device.Android.Protocols.Packets.IQResponseType type)
        {
            ExecuteResultType result = ExecuteResultType.Unfinished;
            switch (type)
            {
                case ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response:
                    result = ExecuteResultType.Success;
                    break;
                case ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.error:
                    result = ExecuteResultType.Failed;
                    break;
                case ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.timeout:
                    result = ExecuteResultType.Timeout;
                    break;
            }
            return result;
        }

        #endregion

        #region NotifyAction Extension

        /// <summary>
        /// Unlisted actions map to none.
        /// </summary>
        public static ZALRELIN.Device.Android.Protocols.Packets.MediaAction ConvertNotifyActionToIQAction (NotifyAction notifyAction)
        {
            switch (notifyAction)
            {
                case NotifyAction.Insert:
                    return ZALRELIN.Device.Android.Protocols.Packets.MediaAction.add;
                case NotifyAction.Remove:
                    return ZALRELIN.Device.Android.Protocols.Packets.MediaAction.remove;
                case NotifyAction.Update:
                    return ZALRELIN.Device.Android.Protocols.Packets.MediaAction.update;
                default:
                    return ZALRELIN.Device.Android.Protocols.Packets.MediaAction.none;
            }
        }

        #endregion
    }
    #endregion

    #region ApkVersionInfo

    internal class ApkVersionInfo
    {
        /// <summary>
        /// Path and name select the load source; the path wins when both are set.
        /// </summary>
        private string m_PackagePath;

        private string m_PackageName;

        /// <summary>
        /// Assigned only by the file branch, so instances created from a package name always report
        /// false.
        /// </summary>
        private bool m_Exists;

        /// <summary>
        /// Caches only a successful load; failures are retried on each later GetInfo.
        /// </summary>
        private bool detail_loaded;

        private Version version;

        private int versionCode;

        /// <summary>
        /// Construction goes through the two factories; the default version is 0.0 and the code 0.
        /// </summary>
        private ApkVersionInfo ()
        {
            m_PackagePath = string.Empty;
            m_PackageName = string.Empty;
            this.version = new Version ();
        }

        public static ApkVersionInfo FromPackageName (string name)
        {
            ApkVersionInfo apkInfo = new ApkVersionInfo ();
            apkInfo.m_PackageName = name;
            return apkInfo;
        }

        public static ApkVersionInfo FromPackagePath (string path)
        {
            ApkVersionInfo apkInfo = new ApkVersionInfo ();
            apkInfo.m_PackagePath = path;
            return apkInfo;
        }

        private bool TryGetApkFileInfo (string path)
        {
            bool flag = false;
            try
            {
                // The assignment inside the condition records file existence as a side effect; an
                // empty path leaves m_Exists untouched.
                if (!string.IsNullOrEmpty (path) && (this.m_Exists = File.Exists (path)))
                {
                    using (ApkInfo apkInfo = new ApkInfo (path))
                    {
                        if (apkInfo.GetInfo ())
                        {
                            // A version name that Version cannot parse throws, is logged below and
                            // leaves the load failed.
                            this.version = new Version (apkInfo.VersionName);
                            this.versionCode = apkInfo.VersionCode;
                            flag = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn (string.Format (StringDef.String_323, path), ex);
            }
            return flag;
        }

        /// <summary>
        /// After removing four StringDef substrings and lowercasing, splits on commas then colons
        /// and returns the value of the first pair whose name matches key case-insensitively.
        /// Example: name:x,versionname:1.2 with key versionName gives 1.2. Pairs with more than one
        /// colon are skipped; no match gives an empty string.
        /// </summary>
        private string GetValueFormString (string text, string key)
        {
            text = text.Replace (StringDef.String_324, string.Empty).Replace (StringDef.String_325, string.Empty).Replace (StringDef.String_326, string.Empty).Replace (StringDef.String_327, string.Empty);
            text = text.ToLower ();
            string[] array = text.Split (new char[]
            {
                ','
            });
            string result = string.Empty;
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string item = array2[i];
                string[] array3 = item.Split (new char[]
                {
                    ':'
                });
                if (array3.Length == 2)
                {
                    if (array3[0].Equals (key.ToLower ()))
                    {
                        result = array3[1];
                        break;
                    }
                }
            }
            return result;
        }

        private bool TryGetInstalledInfo (string name)
        {
            bool flag = false;
            string text = string.Empty;
            try
            {
                // Queries the installed package over adb through the shared helper with the
                // argument 10000.
                text = AdbHelper.Instance.GetPackageVersion (name, 10000);
                string text2;
                // Output without the StringDef marker is used directly as the version; otherwise
                // the version field is extracted.
                if (text.IndexOf (StringDef.String_260) < 0)
                {
                    text2 = text;
                }
                else
                {
                    text2 = this.GetValueFormString (text, StringDef.String_330);
                }
                if (!string.IsNullOrEmpty (text2))
                {
                    this.version = new Version (text2);
                    // No version code is known here, so Compare falls back to comparing version
                    // names.
                    this.versionCode = 0;
                    flag = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn (string.Format (StringDef.String_331, text), ex);
            }
            return flag;
        }

        /// <summary>
        /// Loads at most once successfully; each call after a failure retries the same source.
        /// </summary>
        public bool GetInfo ()
        {
            if (!this.detail_loaded)
            {
                if (!string.IsNullOrEmpty (this.m_PackagePath))
                {
                    this.detail_loaded = this.TryGetApkFileInfo (this.m_PackagePath);
                }
                else if (!string.IsNullOrEmpty (this.m_PackageName))
                {
                    this.detail_loaded = this.TryGetInstalledInfo (this.m_PackageName);
                }
            }
            return this.detail_loaded;
        }

        /// <summary>
        /// An unparsable value throws before the code is assigned, so both stay unchanged. It does
        /// not mark the data loaded, so a later GetInfo may overwrite it.
        /// </summary>
        public void SetVersion (string value, int code)
        {
            try
            {
                this.version = new Version (value);
                this.versionCode = code;
            }
            catch (Exception ex)
            {
                Logger.Warn (string.Format (StringDef.String_331, value), ex);
            }
        }

        /// <summary>
        /// Copies loaded state and versions but not the path or name, so this instance keeps
        /// pointing at its own file.
        /// </summary>
        public void Copy (ApkVersionInfo another)
        {
            this.m_Exists = another.m_Exists;
            this.detail_loaded = another.detail_loaded;
            this.version = another.version;
            this.versionCode = another.versionCode;
        }

        public bool Exists
        {
            get
            {
                // Reading this triggers a load first, so the flag reflects the file check.
                this.GetInfo ();
                return this.m_Exists;
            }
        }

        public string PackagePath
        {
            get
            {
                return this.m_PackagePath;
            }
        }

        public Version VersionName
        {
            get
            {
                this.GetInfo ();
                return this.version;
            }
        }

        /// <summary>
        /// Version codes decide only when both are positive; otherwise version names compare
        /// numerically by component, so 1.2 is below 1.10. Both sides are loaded first.
        /// </summary>
        public int Compare (ApkVersionInfo another)
        {
            this.GetInfo ();
            another.GetInfo ();
            if (this.versionCode > 0 && another.versionCode > 0)
            {
                return this.versionCode.CompareTo (another.versionCode);
            }
            return this.version.CompareTo (another.version);
        }

        public string Version
        {
            get
            {
                this.GetInfo ();
                return this.version.ToString ();
            }
        }

        public int VersionCode
        {
            get
            {
                this.GetInfo ();
                return this.versionCode;
            }
        }
    }

    #endregion

    #region AgentInstaller

    /// <summary>
    /// 安装mobilegoagent
    /// </summary>
    internal class AgentInstaller : AsyncTask
    {
        /// <summary>
        /// Source of the package paths, resource name and any preloaded version objects.
        /// </summary>
        private AgentExecuteInfo target_info;

        private ApkVersionInfo installed_info;

        private ApkVersionInfo new_info;

        private ApkVersionInfo embeded_info;

        /// <summary>
        /// Temporary download target beside the installed package, promoted into place by
        /// CleanTempPackage.
        /// </summary>
        private string temp_package;

        /// <summary>
        /// Static, so the result is shared by every installer instance and IsNeedInstal reports the
        /// most recent copy outcome.
        /// </summary>
        private static bool need_update;

        /// <summary>
        /// Version objects may be null here; Initialize creates any that are missing.
        /// </summary>
        public AgentInstaller (AgentExecuteInfo target_info)
        {
            this.target_info = target_info;
            this.installed_info = target_info.InstalledApk;
            this.new_info = target_info.NewApk;
            this.embeded_info = target_info.EmbeddedApk;
        }

        /// <summary>
        /// Order matters: versions are resolved, the newer of installed and new is mirrored into
        /// the new path, a leftover temporary file from an earlier run is promoted, and only then
        /// is the embedded package compared.
        /// </summary>
        protected override bool Initialize (object asyncState)
        {
            if (this.installed_info == null)
            {
                this.installed_info = ApkVersionInfo.FromPackagePath (this.target_info.InstalledApkPath);
            }
            if (this.new_info == null)
            {
                this.new_info = ApkVersionInfo.FromPackagePath (this.target_info.NewApkPath);
            }
            if (this.embeded_info == null)
            {
                this.embeded_info = ApkVersionInfo.FromPackageName (this.target_info.EmbeddedPackageName);
            }
            // Concatenating with a null installed path yields just the suffix.
            this.temp_package = string.Concat (this.installed_info.PackagePath, StringDef.String_408);
            this.JudgeNewerPackage ();
            this.CleanTempPackage ();
            return this.CheckInstalled ();
        }

        /// <summary>
        /// If the installed file exists and the new file is missing or older, the installed file
        /// overwrites the new path. Example: installed code 20 over new code 18. A successfully
        /// loaded new_info keeps its earlier values after the copy.
        /// </summary>
        private void JudgeNewerPackage ()
        {
            this.installed_info.GetInfo ();
            this.new_info.GetInfo ();
            if (this.installed_info.Exists && (!this.new_info.Exists || this.installed_info.Compare (this.new_info) > 0))
            {
                try
                {
                    File.Copy (this.installed_info.PackagePath, this.new_info.PackagePath, true);
                }
                catch (Exception e)
                {
                    Logger.Error (e);
                }
            }
        }

        /// <summary>
        /// Returns false when the embedded version cannot be read and true when it is not newer
        /// than the installed one. A newer embedded package is copied to the temporary path: with
        /// no installed file the copy result is returned, otherwise the copy runs synchronously and
        /// true is returned regardless.
        /// </summary>
        private bool CheckInstalled ()
        {
            bool flag = false;
            if (this.embeded_info.GetInfo ())
            {
                int num = this.embeded_info.Compare (this.installed_info);
                flag = (num <= 0);
                if (num > 0)
                {
                    // The completion handler decides whether the copied file replaces the
                    // installed package.
                    CopyApkRequest copyRequest = new CopyApkRequest (this.temp_package, this.target_info.ApkResourceName, null, FileCopyStatus.Overwrite, AsyncRun.Normal);
                    ((AsyncRequest)copyRequest).Completed += new TAsyncExecuteResult (this.OnRequestCompleted);
                    if (!this.installed_info.Exists)
                    {
                        flag = base.Execute (copyRequest);
                    }
                    else
                    {
                        copyRequest.ExecuteSynchronously ();
                        return true;
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Records whether the copy produced a new package; if so it is promoted at once, and
        /// need_update stays true only when that promotion fails.
        /// </summary>
        private void OnRequestCompleted (object sender, AsyncExecuteEventArgs e)
        {
            AgentInstaller.need_update = ((CopyApkRequestEventArgs)e).IsNew;
            if (AgentInstaller.need_update)
            {
                Logger.Write (string.Format (StringDef.String_428, this.embeded_info.Version), LogLevel.Info);
                this.CleanTempPackage ();
            }
        }

        /// <summary>
        /// Only a non-empty temporary file that loads as an APK replaces the installed package,
        /// after which its version data is copied and need_update cleared. Any exception is
        /// swallowed and reported as false.
        /// </summary>
        private bool CleanTempPackage ()
        {
            if (!string.IsNullOrEmpty (this.temp_package))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo (this.temp_package);
                    if (fileInfo.Exists && fileInfo.Length > 0)
                    {
                        ApkVersionInfo aPKInfo = ApkVersionInfo.FromPackagePath (this.temp_package);
                        if (aPKInfo.GetInfo ())
                        {
                            File.Delete (this.installed_info.PackagePath);
                            fileInfo.MoveTo (this.installed_info.PackagePath);
                            this.installed_info.Copy (aPKInfo);
                            AgentInstaller.need_update = false;
                            return true;
                        }
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        public bool IsNeedInstal
        {
            get
            {
                return AgentInstaller.need_update;
            }
        }

        public ApkVersionInfo NewVersion
        {
            get
            {
                return this.new_info;
            }
        }

        public ApkVersionInfo EmbededVersion
        {
            get
            {
                return this.embeded_info;
            }
        }
    }

    #endregion

    #region AgentConstants

    /// <summary>
    /// Values are read once, on first access, from the USB agent execute info.
    /// </summary>
    internal static class AgentConstants
    {
        public const string LocalHost = "127.0.0.1";

        /// <summary>
        /// Local forwarded port taken from the USB agent info.
        /// </summary>
        public static readonly int PortForward;

        public const int DefaultRejectRetryInterval = 3;

        public static readonly string PackageName;

        public static readonly string AgentPackageName;

        public const string PackageName_v1 = "com.syromex.mobilego.connector";

        public const string PackageName_v2 = "com.syromex.mobilego";

        static AgentConstants ()
        {
            PortForward = AgentExecuteInfo.AndroidToUSBNew.LocalPort;
            PackageName = AgentExecuteInfo.AndroidToUSBNew.PackageName;
            AgentPackageName = AgentExecuteInfo.AndroidToUSBNew.ProcessName;
        }
    }

    #endregion

    #region AgentLauncher

    /// <summary>
    /// 运行mobilegoagent
    /// </summary>
    internal class AgentLauncher : AsyncTask
    {
        private AndroidPhone term;

        private AgentExecuteInfo execute_info;

        /// <summary>
        /// Defaults to the USB agent; the emulator variant is used only on a non-adb connection
        /// when the emulator option is on.
        /// </summary>
        public AgentLauncher (AndroidPhone term, TAsyncExecuteResult callback, object asyncState) : base (callback, asyncState)
        {
            this.term = term;
            this.execute_info = AgentExecuteInfo.AndroidToUSBNew;
            if (!term.Terminal.Connection.IsAdb)
            {
                if (ApplicationConfig.Current.Options.UseEmulator)
                {
                    this.execute_info = AgentExecuteInfo.AndroidToEmulator;
                }
            }
        }

        /// <summary>
        /// Returns true at once when the chosen agent is disabled. Otherwise it returns false when
        /// the installer fails or when the new package code is not above the running agent's code;
        /// only the start paths below can return true.
        /// </summary>
        protected override bool Initialize (object asyncState)
        {
            if (!this.execute_info.IsEnabled)
            {
                return true;
            }
            bool flag = false;
            AndroidTerminal parent = this.term.Terminal;
            if (this.term.SyncState != SyncState.Complete)
            {
                // The sync result is not checked; the agent version code is read either way.
                base.Execute (this.term.SyncFromDevice (null, AsyncRun.Normal));
            }
            int version = this.term.AgentVersionCode;
            AgentInstaller installAgentIfNeeded = new AgentInstaller (this.execute_info);
            if (base.Execute (installAgentIfNeeded))
            {
                // Example: running agent code 15 and package code 16 take the start path below.
                if (this.execute_info.NewApk.VersionCode > version)
                {
                    Logger.Write (string.Format (StringDef.String_429, version, this.execute_info.NewApk.VersionCode), LogLevel.Info);
                    if (parent.Connection.IsAdb)
                    {
                        // Tries to start the agent and wait for it; after the first failure it
                        // unlocks the screen and retries once if the unlock succeeds, otherwise it
                        // stops.
                        bool firstSend = false;
                        base.Execute (this.term.SetKeepPortrait (KeepPortraitType.Keep, null, AsyncRun.Normal));
                        while (true)
                        {
                            base.AskAndIgnore (StringDef.String_457, ProgressStage.StartAgent);
                            AsyncTask waitagentStatus = this.term.StartAgent (this.execute_info.NewApk.PackagePath, AgentStartMode.WaitReady, new TAsyncExecuteResult (this.term.OnAgentStarted), AsyncRun.Normal);
                            if (base.Execute (waitagentStatus))
                            {
                                return true;
                            }
                            if (!firstSend)
                            {
                                firstSend = true;
                                AsyncTask unlockTask = this.term.UnlockScreen (KeepPortraitType.None, null, AsyncRun.Normal);
                                if (base.Execute (unlockTask))
                                {
                                    continue;
                                }
                            }
                            break;
                        }
                    }
                    else
                    {
                        // Polls provider readiness up to 20 times with Delay(3000) between rounds,
                        // stopping early when the task stops running; the prompt appears only
                        // while the connection is not disconnected.
                        bool storageExternalProviderAppReady = false;
                        int num = 0;
                        while (num < 20 && base.IsRunning)
                        {
                            storageExternalProviderAppReady = parent.AgentProvider.IsReady;
                            if (!storageExternalProviderAppReady)
                            {
                                if (((DeviceConnection)parent.Connection).Status != ConnectionStatus.Disconnected)
                                {
                                    base.AskAndIgnore (StringDef.String_3006, ProgressStage.WaitProvider);
                                }
                            }
                            else
                            {
                                break;
                            }
                            base.Delay (3000);
                            num++;
                        }
                        // Checked again after the loop in case the provider became ready during
                        // the final delay.
                        if (storageExternalProviderAppReady || parent.AgentProvider.IsReady)
                        {
                            base.AskAndIgnore (StringDef.String_457, ProgressStage.StartAgent);
                            // The provider is built from a clone of the provider app pointed at
                            // the new package path.
                            IStorageProvider provider = StorageProviderFactory.GetProvider (parent.AgentProvider.ProviderApp.Clone (this.execute_info.NewApk.PackagePath));
                            AsyncOperation providerOpen = provider.OpenAgent ((IProviderItem)ProviderItem.FromPackage (this.execute_info.NewApk.PackagePath), ProviderOpenMode.Default, AgentStartMode.WaitReady, new TAsyncExecuteResult (this.term.OnAgentStarted), AsyncRun.Normal);
                            if (providerOpen != null)
                            {
                                bool agentProviderOpend = base.WaitFor (providerOpen);
                                if (agentProviderOpend)
                                {
                                    int timePast = Environment.TickCount;
                                    // Polls WaitReady(300) for up to 60000 ticks of
                                    // Environment.TickCount (milliseconds), ending early on cancel
                                    // or readiness; the subtraction keeps the elapsed time correct
                                    // across wraparound. A lost packet connection ends the wait
                                    // with false.
                                    while (!base.IsCanceled && Environment.TickCount - timePast < 60000 && !(agentProviderOpend = provider.WaitReady (300)))
                                    {
                                        if (((DeviceConnection)parent.Connection).Status != ConnectionStatus.Connected)
                                        {
                                            base.AskAndIgnore (StringDef.String_3017, ProgressStage.WaitConnection);
                                        }
                                        if (!parent.IQPacketManager.IsConnected)
                                        {
                                            agentProviderOpend = false;
                                            break;
                                        }
                                    }
                                }

                                // A null open operation skips this and falls through to the false
                                // result below.
                                return agentProviderOpend;
                            }
                        }
                    }
                }
            }
            return flag;
        }
    }

    #endregion
}
