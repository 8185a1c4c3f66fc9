/*
 * Sets out the top-level device contract. IDevice is disposable and hands out one manager or
 * service per data area, such as contacts, messages, media, applications and the file system,
 * along with connection, info, agent and settings objects. IDeviceInfo carries identity and status
 * strings, refreshes on request and raises events on update, battery change and detach. The other
 * types are small shared contracts and enums used by other files, including methods that take a
 * BKK callback and a state object and return an MMK.
 */
using A;
using System;
using System.Collections;
using System.Drawing;
using System.Xml.Serialization;

namespace MobileDevice
{
	public interface IDevice : IDisposable
	{
		RYD Connection { get; }

		DeviceFeatures Features { get; }

		IDeviceInfo Info { get; }

		IDeviceAgent Agent { get; }

		/// <summary>
		/// Bitmap implements IDisposable, so callers should dispose the returned image.
		/// </summary>
		Bitmap CaptureScreen();

		IDeviceSettings Settings { get; }

		BPH Storages { get; }

		bool IsConnected { get; }

		EPH Bookmarks { get; }

		IDeviceFileSystem FileSystem { get; }

		IContactManager Contacts { get; }

		IMessageManager Messages { get; }

		AOH Notes { get; }

		IVideoLibrary Videos { get; }

		IPhotoLibrary Photos { get; }

		IApplicationManager Applications { get; }

		IMediaLibrary Media { get; }

		ICallLogManager CallLogs { get; }

		CKH Calendars { get; }
	}

	public interface IDeviceInfo : QJK
	{
		string SerialNumber { get; }

		string Brand { get; }

		string Manufacturer { get; }

		string Model { get; }

		UFE DeviceType { get; }

		string DisplayName { get; }

		string CustomName { get; set; }

		string Carrier { get; }

		string PhoneNumber { get; }

		string WiFiAddress { get; }

		string IMEI { get; }

		string IMSI { get; }

		string OSVersion { get; }

		System.Version SystemVersion { get; }

		string FirmwareVersion { get; }

		Size ScreenSize { get; }

		string Language { get; }

		string Country { get; }

		string Bootloader { get; }

		string Baseband { get; }

		string BatteryLevel { get; }

		string TimeZone { get; }

		/// <summary>
		/// XmlIgnore tells XmlSerializer to skip this member, as it does for Properties below.
		/// </summary>
		[XmlIgnore]
		BatteryState BatteryStatus { get; }

		bool HasRoot { get; }

		void Refresh(TFE option);

		[XmlIgnore]
		IPropertyDictionary Properties { get; }

		event BKK Updated;

		event EventHandler BatteryChanged;

		event DetachEventHandler Detached;
	}

	public interface IDeviceAgent : QJK
	{
		string Identifier { get; }

		string Version { get; }

		bool IsInstalled { get; }

		bool IsRunning { get; }

		MMK Start(BKK callback, object state);

		MMK Stop(BKK callback, object state);

		MMK Install(ZYJ source, AKH options, BKK callback, object state);

		MMK Upgrade(BKH package, BKK callback, object state);

		MMK Uninstall(BKK callback, object state);
	}

	public interface IDimensionSetting : UJK, QJK, TJK
	{
		int Width { get; set; }

		int Height { get; set; }
	}

	public interface ITextSetting : UJK, QJK, TJK
	{
		string Text { get; set; }
	}

	public interface IDeviceSettings
	{
		IDimensionSetting Dimension { get; }

		ITextSetting Text { get; }

		ZOH Options { get; }

		EMH Extras { get; }
	}

	/// <summary>
	/// This enum is not marked [Flags], yet every value is a distinct power of two, so features
	/// still combine bitwise: Contacts | Messages | CallLogs is 7. Without the attribute, ToString
	/// on such a combined value prints the number rather than the names.
	/// </summary>
	public enum DeviceFeatures
	{
		None = 0,
		Contacts = 1,
		Messages = 2,
		CallLogs = 4,
		Calendar = 8,
		Bookmarks = 16,
		Notes = 32,
		Applications = 64,
		Music = 128,
		Videos = 256,
		Photos = 512,
		Playlists = 1024,
		Ringtones = 2048,
		Podcasts = 4096,
		Books = 8192,
		FileSystem = 16384,
		Backup = 32768,
		Restore = 65536,
		Screenshot = 131072,
		Agent = 262144,
		Root = 524288,
		WiFi = 1048576,
		SendMessage = 2097152,
		Documents = 4194304,
		VoiceMemos = 8388608,
		Reminders = 16777216,
		Accounts = 33554432
	}

	public enum BatteryState
	{
		Unknown = 0,
		Charging = 1,
		DisCharging = 2,
		NotCharging = 3,
		Full = 4
	}

	/// <summary>
	/// A read-only view with string keys and object values. The indexer has no setter, and
	/// TryGetValue reports a missing key through its bool return.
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

	public interface IConnectable
	{
		bool IsConnected { get; }

		bool Connect();

		bool Disconnect();

		event EventHandler Connected;

		event EventHandler Disconnected;
	}

	public interface ICommandExecutor
	{
		MMK Execute(CommandType command, BKK callback, object state);
	}

	/// <summary>
	/// Default (0) is the only command value.
	/// </summary>
	public enum CommandType
	{
		Default = 0
	}

	public enum ConnectionState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Failed = 3
	}

	public enum SortDirection
	{
		Ascending = 0,
		Descending = 1
	}

	/// <summary>
	/// UsedSize is a separate member from TotalSize and FreeSize, and this contract does not state
	/// that it equals their difference.
	/// </summary>
	public interface IStorageInfo
	{
		long TotalSize { get; }

		long FreeSize { get; }

		long UsedSize { get; }

		CJH Location { get; }

		string Path { get; }

		StorageMountState MountState { get; }

		bool IsRemovable { get; }
	}

	public enum StorageMountState
	{
		None = 0,
		Unmounted = 1,
		Mounted = 2,
		Shared = 3
	}

	public interface INamedItem
	{
		string Name { get; }
	}

	public interface IRenamableItem
	{
		string Name { get; set; }
	}

	public interface IObjectList : ICollection, IEnumerable
	{
		bool IsFixedSize { get; }

		bool IsReadOnly { get; }

		object this[int index] { get; }

		void Clear();

		bool Contains(object value);

		int IndexOf(object value);

		void Remove(object value);

		void RemoveAt(int index);
	}

	public interface ISyncService
	{
		MMK Refresh(BKK callback, object state);

		MMK Import(ZMH data, BKK callback, object state);

		MMK Export(ZMH data, BKK callback, object state);
	}

	public interface IRemoteDownloader
	{
		MMK Download(int id, DownloadProgressEventHandler progress, BKK callback, object state);
	}

	/// <summary>
	/// Data is a static byte array shared across the process and stays null until something assigns
	/// it.
	/// </summary>
	internal sealed class EmbeddedData
	{
		internal static byte[] Data;
	}

	/// <summary>
	/// Value is one static object slot shared across the process, null until assigned, with no
	/// locking around it.
	/// </summary>
	internal sealed class SharedState
	{
		internal static object Value;
	}
}
