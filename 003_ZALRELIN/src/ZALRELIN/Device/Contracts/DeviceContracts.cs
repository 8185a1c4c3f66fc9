/*
 * Declares device-level contracts covering hardware and OS information, power, backup and reset
 * actions, settings groups, storage usage and space, the file system, applications, the call log
 * and messaging. Long-running operations return an IDeviceTask and take a SyncCompletedHandler
 * plus a state object. Quick file-system queries instead return bool, long or arrays directly.
 * Modules build on IDeviceModule and expose their data either through collections or, for the call
 * log, through the module itself. Only interfaces and enums appear here, so all behaviour comes
 * from implementing classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Contracts
{
    public enum BatteryStatus : int
    {
        Unknown = 0,
        Charging = 1,
        DisCharging = 2,
        NotCharging = 3,
        Full = 4,
    }

    public enum ConnectionType : int
    {
        Unknown = 0,
        Usb = 1,
        WiFi = 2,
    }

    /// <summary>
    /// Values start at 1, so a default PowerAction of 0 matches no named member.
    /// </summary>
    public enum PowerAction : int
    {
        Restart = 1,
        Shutdown = 2,
        Recovery = 3,
        Bootloader = 4,
    }

    public enum BackupScope : int
    {
        Full = 0,
        Incremental = 1,
    }

    /// <summary>
    /// Only one member exists, so IResettable.Reset has a single named mode.
    /// </summary>
    public enum ResetMode : int
    {
        Default = 0,
    }

    /// <summary>
    /// Default is -1, kept apart from Auto at 0. An uninitialised field therefore reads as Auto,
    /// not Default.
    /// </summary>
    public enum InstallLocation : int
    {
        Default = -1,
        Auto = 0,
        Internal = 1,
        External = 2,
    }

    /// <summary>
    /// Bits start at 2, with no member for 1. A running system app carries IsSystem | IsRunning,
    /// which is 10.
    /// </summary>
    [Flags]
    public enum ApplicationFlags : int
    {
        None = 0,
        IsSystem = 2,
        IsDaemon = 4,
        IsRunning = 8,
        CanntMove = 16,
        IsBoot = 32,
        IsUser = 64,
        IsIllegal = 128,
    }

    public enum MessageBox : int
    {
        None = 0,
        InBox = 1,
        Sent = 2,
        Draft = 3,
        Pending = 4,
        Fail = 5,
        Sending = 6,
    }

    public enum MessageDirection : int
    {
        Incoming = 0,
        Outgoing = 1,
    }

    public enum CallType : int
    {
        Incoming = 0,
        Outgoing = 1,
        Missed = 2,
    }

    /// <summary>
    /// CustomName is the only settable property and sits beside the read-only DisplayName. Every
    /// other property has a getter only.
    /// </summary>
    public interface IDeviceInformation : IStateNotifier
    {
        string SerialNumber { get; }
        string Brand { get; }
        string Manufacturer { get; }
        string Model { get; }
        DevicePlatform Platform { get; }
        string DisplayName { get; }
        string CustomName { get; set; }
        string Carrier { get; }
        string PhoneNumber { get; }
        string WiFiAddress { get; }
        string IMEI { get; }
        string IMSI { get; }
        string OSVersion { get; }
        /// <summary>
        /// OSVersion is a string, while OSVersionInfo is a System.Version. Comparing Version
        /// objects orders 4.4 before 10.0, whereas ordinal string comparison puts "10.0" first.
        /// </summary>
        Version OSVersionInfo { get; }
        string FirmwareVersion { get; }
        /// <summary>
        /// Size comes from System.Drawing and holds width and height as ints.
        /// </summary>
        Size ScreenSize { get; }
        string Language { get; }
        string Country { get; }
        string Bootloader { get; }
        string Baseband { get; }
        string BatteryLevel { get; }
        string TimeZone { get; }
        [XmlIgnore]
        BatteryStatus BatteryStatus { get; }
        bool HasRoot { get; }
        void Update(DeviceInfoPart part);
        [XmlIgnore]
        IPropertyDictionary Properties { get; }
        event SyncCompletedHandler UpdateCompleted;
        event EventHandler Changed;
        event DevicePropertyChangedHandler PropertyChanged;
    }

    /// <summary>
    /// A read-only dictionary view: there is no setter or Add, and values come back as object for
    /// callers to cast. GetEnumerator returns an IDictionaryEnumerator whose Key and Value expose
    /// each pair.
    /// </summary>
    public interface IPropertyDictionary : ICollection, IEnumerable
    {
        ICollection Keys { get; }
        ICollection Values { get; }
        IDictionaryEnumerator GetEnumerator();
        bool ContainsKey(string key);
        bool ContainsValue(object value);
        bool TryGetValue(string key, out object value);
        object this[string key] { get; }
    }

    public interface IArchive
    {
        string Name { get; set; }
        DateTime Created { get; }
        DateTime Modified { get; }
        void Delete();
    }

    public interface IDeviceArchive : IArchive
    {
        DevicePlatform Platform { get; }
    }

    public interface IPowerControl
    {
        /// <summary>
        /// Marked obsolete, so calling it raises a compiler warning. Reboot and PerformAction take
        /// a PowerAction instead.
        /// </summary>
        [Obsolete]
        IDeviceTask Restart(SyncCompletedHandler callback, object state);
        IDeviceTask Reboot(PowerAction action, SyncCompletedHandler callback, object state);
        IDeviceTask PerformAction(PowerAction action, SyncCompletedHandler callback, object state);
    }

    public interface IBackupSupport
    {
        IDeviceTask Backup(BackupScope scope, SyncCompletedHandler callback, object state);
    }

    public interface IResettable
    {
        IDeviceTask Reset(ResetMode mode, SyncCompletedHandler callback, object state);
    }

    public interface IDeviceSettings
    {
        IDisplaySettings Display { get; }
        IRingtoneSettings Ringtone { get; }
        IHotspotSettings Hotspot { get; }
        IClockSettings Clock { get; }
    }

    /// <summary>
    /// Display, ringtone and hotspot settings derive from IEditable and ICommittable, while
    /// IClockSettings derives only from IStateNotifier.
    /// </summary>
    public interface IDisplaySettings : IEditable, IStateNotifier, ICommittable
    {
        int Brightness { get; set; }
        int ScreenTimeout { get; set; }
    }

    public interface IRingtoneSettings : IEditable, IStateNotifier, ICommittable
    {
        string RingtonePath { get; set; }
    }

    public interface IHotspotSettings : IEditable, IStateNotifier, ICommittable
    {
        int Channel { get; set; }
        int MaxClients { get; set; }
        string Ssid { get; set; }
        string Password { get; set; }
        string Security { get; set; }
        bool Enabled { get; set; }
        bool Hidden { get; set; }
    }

    public interface IClockSettings : IStateNotifier
    {
        string TimeZone { get; set; }
        DateTime Time { get; set; }
        bool AutomaticTime { get; set; }
    }

    public interface IUsageStat
    {
        int Count { get; }
        long Size { get; }
        bool IsAvailable { get; }
    }

    /// <summary>
    /// IUsageEntry and IStorageStat both build on IUsageStat's Count, Size and IsAvailable. The
    /// first adds a name and kind; the second adds total and free sizes.
    /// </summary>
    public interface IUsageEntry : IUsageStat
    {
        string Name { get; }
        UsageKind Kind { get; }
    }

    public interface IStorageStat : IUsageStat
    {
        long TotalSize { get; }
        long FreeSize { get; }
    }

    /// <summary>
    /// Entries are reached by UsageKind through Get and Contains rather than only by position.
    /// </summary>
    public interface IUsageEntryCollection : ICollection, IEnumerable<IUsageEntry>, IEnumerable
    {
        IUsageEntry Get(UsageKind kind);
        bool Contains(UsageKind kind);
    }

    public interface IStorageUsageDetails : IStateNotifier
    {
        IUsageEntryCollection Entries { get; }
    }

    public interface IStorageUsageProvider
    {
        IUsageStat Usage { get; }
        IDeviceTask Refresh(SyncCompletedHandler callback, object state);
    }

    public interface IStorageUsage : IStateNotifier
    {
        IUsageStat Music { get; }
        IUsageStat Videos { get; }
        IUsageStat Photos { get; }
        IUsageStat Books { get; }
        IUsageStat Applications { get; }
        IUsageStat Media { get; }
        IUsageStat Playlists { get; }
        IUsageStat Contacts { get; }
        IUsageStat Messages { get; }
        IUsageStat Calendar { get; }
        IUsageStat Documents { get; }
        IUsageStat Other { get; }
        IUsageStat System { get; }
    }

    /// <summary>
    /// Sizes are longs, so byte counts beyond 2,147,483,647 fit, which an int could not hold.
    /// </summary>
    public interface IStorageSpace
    {
        long Capacity { get; }
        long Used { get; }
        long Free { get; }
        StorageLocation Location { get; }
        string Path { get; }
        StorageMedium Medium { get; }
        bool IsAvailable { get; }
    }

    public interface IStorageInfo : IStateNotifier
    {
        IStorageSpace Internal { get; }
        IStorageSpace External { get; }
        IStorageSpace System { get; }
        event EventHandler Changed;
    }

    public interface IStorageModule : IDeviceModule
    {
        IVirtualFileSystem FileSystem { get; }
        IStorageVolumeCollection Volumes { get; }
        IStorageLocation Resolve(string volume, string path);
    }

    public interface IStorageVolumeCollection : ICollection, IStateNotifier, IEnumerable
    {
        IStorageVolume Find(string name);
        bool Contains(IStorageVolume volume);
        IStorageVolume this[int index] { get; }
    }

    public interface IStorageVolume : IVirtualVolume
    {
        StorageLocation Location { get; }
        IStorageFolder Root { get; }
    }

    public interface IStorageNode : IDeviceItem, IVirtualNode, IPropertyHolder, INamedNode, IParentedNode, IAttributedNode
    {
        string Name { get; set; }
    }

    public interface IStorageFolder : IStorageNode, IVirtualFolder, IDeviceItem, IVirtualNode, IPropertyHolder, INamedNode, IParentedNode, IAttributedNode, IFolderEnumerable, IFolderCreatable, IFolderDeletable, IFolderRenamable, IFolderWatchable
    {
        IStorageLocation Location { get; }
    }

    /// <summary>
    /// Mixes two styles. Upload, Download, Copy, GetThumbnail and CopyDirectory return an
    /// IDeviceTask and take a callback. Deletes, moves, existence checks, size lookups and
    /// directory creation return their result directly.
    /// </summary>
    public interface IFileSystemModule : IDeviceModule
    {
        IDeviceTask Upload(string path, IDataSource source, SyncCompletedHandler callback, object state);
        IDeviceTask Download(string path, IDataTarget target, SyncCompletedHandler callback, object state);
        /// <summary>
        /// StreamMode is a project type, while FileOptions comes from System.IO.
        /// </summary>
        Stream OpenStream(string path, StreamMode mode, FileOptions options);
        bool DeleteFile(string path);
        bool Move(string source, string destination);
        IDeviceTask Copy(string source, string destination, bool overwrite, SyncCompletedHandler callback, object state);
        long GetSize(string path);
        bool FileExists(string path);
        bool DeleteDirectory(string path, bool recursive);
        bool DirectoryExists(string path);
        IFileSystemEntry GetEntry(string path);
        string GetFullPath(string path);
        IFileSystemEntry[] GetEntries(string path);
        IFileSystemEntry[] GetFiles(string path);
        IFileSystemEntry[] GetDirectories(string path);
        bool CreateDirectory(string path);
        IDeviceTask GetThumbnail(IDataTarget target, string path, Size size, SyncCompletedHandler callback, object state);
        /// <summary>
        /// Here the callback comes before progress, while ILoadableModule.Load and
        /// IApplicationManager.Refresh put progress first. The two handler types differ, so
        /// swapping them fails to compile rather than misrouting.
        /// </summary>
        IDeviceTask CopyDirectory(string source, string destination, SyncCompletedHandler callback, ProgressHandler progress, object state);
        IFileSystemDrive Drive { get; }
    }

    public interface ILoadableModule
    {
        IDeviceTask Load(int options, ProgressHandler progress, SyncCompletedHandler callback, object state);
    }

    public interface IApplicationManager
    {
        IDeviceTask Refresh(int options, ProgressHandler progress, SyncCompletedHandler callback, object state);
        IDeviceTask RefreshRunningApplications(SyncCompletedHandler callback, object state);
        IDeviceTask Install(string packagePath, SyncCompletedHandler callback, object state);
        /// <summary>
        /// Returns a concrete List&lt;IApplication&gt; rather than an interface or read-only view.
        /// </summary>
        List<IApplication> CurrentRunningApps { get; }
        event ApplicationEventHandler ApplicationChanged;
    }

    /// <summary>
    /// Installed apps can be moved, uninstalled and backed up. IApplicationArchive instead reports
    /// IsInstalled, lists its files and offers Install.
    /// </summary>
    public interface IInstalledApplication : IApplication, IDeviceFile, IDeviceItem, IIntIdentifiable, IPropertyHolder, IMediaFileInfo, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        IDeviceTask Move(InstallLocation location, SyncCompletedHandler callback, object state);
        IDeviceTask Uninstall(SyncCompletedHandler callback, object state);
        IDeviceTask Backup(SyncCompletedHandler callback, object state);
    }

    public interface IApplicationArchive : IApplication, IDeviceFile, IDeviceItem, IIntIdentifiable, IPropertyHolder, IMediaFileInfo, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        bool IsInstalled { get; }
        IApplicationFileCollection Files { get; }
        IDeviceTask Install(SyncCompletedHandler callback, object state);
    }

    public interface IApplicationFileCollection : ICollection, ISortableCollection, IStateNotifier, ILoadable, IEnumerable, IEditable, ICommittable
    {
        IApplicationFile Add(string name, string path, StorageLocation location);
    }

    public interface IApplicationFile : IDeviceFile, IDeviceItem, IIntIdentifiable, IPropertyHolder, IMediaFileInfo, IThumbnailSource, INamedItem, ITimestampedItem, IItemBase
    {
        string PackageName { get; }
    }

    /// <summary>
    /// The call log module is itself ILoadable, IEditable and ICommittable. IMessageModule instead
    /// exposes its data through its Conversations and Messages collections.
    /// </summary>
    public interface ICallLogModule : IDeviceModule, ILoadable, IFormatSupport, IEditable, IStateNotifier, ICommittable
    {
        ICallLog CallLog { get; }
    }

    public interface IMessageModule : IDeviceModule
    {
        IConversationCollection Conversations { get; }
        IMessageCollection Messages { get; }
        /// <summary>
        /// Send returns the message and hands back the task through the out parameter, so the
        /// caller has both once the call returns.
        /// </summary>
        IMessage Send(string address, string text, MessageOptions options, SyncCompletedHandler callback, out IDeviceTask task);
        IMessageSettings Settings { get; }
        int UnreadCount { get; }
        event MessageReceivedHandler MessageReceived;
    }
}
