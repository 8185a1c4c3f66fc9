/*
 * Exposes device queries keyed by a string device id, built on handles of type SXD. Most lookups
 * either fetch a DeviceDescriptor through ZBE.ki, whose fields are read from a TQK property set,
 * or open a handle through OpenDevice, query it, and close or release it before returning.
 * GetProblem, GetStatus and GetKind share one pattern: a flag query whose nonzero result or Z flag
 * means the device is gone. Related devices and enumerations come back wrapped in VXD and XXD.
 * InterfaceHandle keeps an instance pointer between Open and Close, so each Open should be paired
 * with a Close.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace A
{
	internal static class   DeviceApi
	{
		public delegate void   DeviceChangedCallback(DeviceEntry deviceInfo, bool isArrival);

		/// <summary>Starts monitoring for device changes</summary>
		public static bool   StartMonitor(HandleRef handle, DeviceChangedCallback callback, EventHandler handler)
		{ return  ZBE.I(callback); }

		/// <summary>Stops monitoring for device changes</summary>
		public static void   StopMonitor()
		{ ZBE.I(); }

		public static void   OnDeviceChange(int message, IntPtr parameter, IntPtr handle)
		{ }

		/// <summary>
		/// Returns null in every case, so callers must check the result before iterating it.
		/// </summary>
		public static List<String>   GetDeviceNames()
		{
			ZBE.I((DeviceChangedCallback)null);
			return null;
		}

		/// <summary>
		/// True only when Wait reports Timeout; an empty id, an unopenable device or a failed wait
		/// all give false.
		/// </summary>
		public static bool   WaitTimedOut(String deviceId, int milliseconds)
		{
			return   Wait(deviceId, milliseconds) == WaitResult.Timeout;
		}

		/// <summary>
		/// Opens the device, waits up to the given milliseconds through XBE.I and maps its result
		/// to WaitResult; an empty id or a device failing the XNK.I check gives Failed without
		/// waiting.
		/// </summary>
		public static   WaitResult   Wait(String deviceId, int milliseconds)
		{
			if   (string.IsNullOrEmpty(deviceId))
				return   WaitResult.Failed;
			SXD   device= OpenDevice(deviceId);
			if   (XNK.I(device))
			{
				XBE.DBE   timeout;
				timeout = new   XBE.DBE();
				// Splits milliseconds into whole seconds and the remainder scaled by one million:
				// 2500 ms gives 2 and 500,000,000.
				timeout.I         = milliseconds /1000;
				timeout.Z         = milliseconds %1000 *1000 *1000;

				YBE   result= XBE.I(device, ref   timeout);
				// The handle is closed before the result is mapped, so every path out of this
				// block releases it.
				device.Close();
				switch   (result)
				{
				// YBE.BB marks expiry and a zero result the signal; any other result counts as
				// Failed.
				case   YBE.BB: { return   WaitResult.Timeout; }
				case   0:      { return   WaitResult.Signaled; }
				default:       { return   WaitResult.Failed; }
				}
			}
			return   WaitResult.Failed;
		}

		public static bool   IsReserved(String deviceId)
		{
			return false;
		}

		public static string   GetEnumName(int value)
		{
			try
			{
				// Resolves the enum type from a runtime handle and returns the member name for
				// value; Enum.GetName returns null for a value with no member, and any exception
				// yields an empty string instead.
				return Enum.GetName(Type.GetTypeFromHandle(AndroidVenderIdsTypeHandle.Get()), value);
			}
			catch
			{
				return string.Empty;
			}
		}

		public static String   GetVendorId(String deviceId)
		{
			// An unknown id gives a null descriptor and an empty string; otherwise the number is
			// formatted with the shared table format string under invariant culture, exactly as
			// GetProductId and GetRevision do.
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.VendorId.ToString(StringTable.Get(1112), CultureInfo.InvariantCulture);
			return   string.Empty;
		}

		public static String   GetProductId(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.ProductId.ToString(StringTable.Get(1112), CultureInfo.InvariantCulture);
			return   string.Empty;
		}

		public static String   GetDescription(String deviceId)
		{
			return   string.Empty;
		}

		public static String   GetDisplayName(String deviceId)
		{
			return   deviceId;
		}

		public static   Dictionary< String, String>   GetProperties(String deviceId)
		{
			return   new   Dictionary< string,  string>();
		}

		public static String   GetRevision(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.Revision.ToString(StringTable.Get(1112), CultureInfo.InvariantCulture);
			return   string.Empty;
		}

		public static String   GetSerialNumber(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return descriptor.SerialNumber;
			return   string.Empty;
		}

		public static String   GetExternalName(String deviceId)
		{
			return   deviceId;
		}

		public static bool   IsSupported(String deviceId)
		{
			return   true;
		}

		/// <summary>Retrieves the IDs of a device and its related devices</summary>
		public static List< String>   GetDeviceIds(String deviceId,  bool includeSelf,  bool checkProblem)
		{
			List<String>   ids= new List< string>();
			if   (!string.IsNullOrEmpty(deviceId))
			{
				if   (includeSelf)
				{
					// With checkProblem false every id qualifies; with it true only ids whose
					// GetProblem result differs from None are kept.
					if   (!checkProblem || GetProblem(deviceId) != DeviceProblem.None)
					{
						ids.Add(deviceId);
					}
				}

				foreach(SafeHandle     handle in GetRelatedDevices(deviceId))
				{
					// Related handles are cast to SXD so the same problem check and id lookup
					// apply as for the device itself; Contains keeps ids that already appear from
					// being added twice.
					SXD   related= IOObjectHandleCast.From(handle);
					if   (!checkProblem || GetProblem(related) != DeviceProblem.None)
					{
						String   relatedId= GetDeviceId(related);
						if   (!ids.Contains(relatedId))
							ids.Add(relatedId);
					}
				}
				// When nothing was collected and the device itself was not requested, the device
				// is still added if its problem differs from None.
				if   (ids.Count ==0 &&   !includeSelf)
				{
					if   (GetProblem(deviceId) != DeviceProblem.None)
					{
						ids.Add(deviceId);
					}
				}
			}
			return   ids;
		}

		public static bool   IsAvailable(String deviceId)
		{
			IntPtr     list;
			// The list obtained by the first XBE.I call is handed back by the final call whether
			// or not the device was found.
			XBE.I(0, out   list);
			SXD   device= XBE.I(list, deviceId);
			bool   available= XNK.I(device);
			if (available)
			{
				XNK.I(device);
			}

			XBE.I(XBE.I(), list);
			return available;
		}

		/// <summary>Walks up the device tree and returns the name of the device directly below a hub</summary>
		public static String   GetHubChild(String deviceId,  bool physical)
		{
			SXD   device= OpenDevice(deviceId);
			DeviceDescriptor   descriptor;
			String   childName= deviceId;
			// Each pass reads the level's descriptor, remembers its Name, then moves to the
			// parent; tracing device D under hub H returns D's descriptor Name, a hub id returns
			// deviceId itself, and a chain with no hub returns an empty string.
			while(device !=null)
			{
				if (TryGetDescriptor(device, out   descriptor))
				{
					// Class 9 is the value InterfaceInfo.InterfaceGuid maps to UsbHub.
					if (descriptor.DeviceClass == 9)
					{
						device.Close();
						return childName;
					}
					childName = descriptor.Name;
				}
				// The parent is fetched before the current handle is closed, because GetParent
				// needs that handle.
				SXD   parent= GetParent(device);
				device.Close();
				device = parent;
			}
			return   string.Empty;
		}

		/// <summary>
		/// The returned handle belongs to the caller, who closes or releases it; callers test it
		/// with XNK.I or against null before use, and the list is handed back before returning.
		/// </summary>
		internal static SXD   OpenDevice(String deviceId)
		{
			IntPtr     list;
			XBE.I(0, out   list);
			SXD   device= XBE.I(list, deviceId);
			XBE.I(XBE.I(), list);

			return   device;
		}

		/// <summary>Gets the Device ID property for the device</summary>
		/// <returns>The ID of the device</returns>
		public static String   GetDeviceId(SafeHandle handle)
		{
			// A 512-character StringBuilder receives the value for the ABE.AB key, the same key
			// GetRelatedDevices uses when byId is set.
			StringBuilder   buffer= new StringBuilder(512);
			XBE.I(IOObjectHandleCast.From(handle), ABE.AB, buffer);
			return   buffer.ToString();
		}

		/// <summary>
		/// Returns an empty string when the device is not found or the ABE.BB parent lookup returns
		/// nonzero; the parent handle goes to XNK.I once its id is read.
		/// </summary>
		public static String   GetParentId(String deviceId)
		{
			IntPtr     list;
			XBE.I(0, out   list);

			string   parentId = string.Empty;

			SXD   device = XBE.I(list,   deviceId);

			if   (XNK.I(device))
			{
				SXD   parent;

				if   (XBE.I(device, ABE.BB, out   parent) ==0)
				{
					parentId = GetDeviceId(parent);
					XNK.I(parent);
				}

				XNK.I(device);
			}

			XBE.I(XBE.I(), list);
			return   parentId;
		}

		/// <summary>
		/// Returns null when the device fails the XNK.I check or the ABE.BB lookup is nonzero; the
		/// caller keeps the device handle and receives the parent, as GetHubChild shows by closing
		/// both.
		/// </summary>
		private static SXD   GetParent(SXD   device)
		{
			if (XNK.I(device))
			{
				SXD   parent;
				if   (XBE.I(device, ABE.BB, out   parent) ==0)
				{
					return   parent;
				}
			}
			return   null;
		}

		public static bool   ResetDevice(int index)
		{
			return   false;
		}

		public static Guid   GetContainerId(String deviceId)
		{
			// Guid.Empty stands for an unknown id.
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return descriptor.ContainerId;
			return Guid.Empty;
		}

		internal static Guid   GetInterfaceGuid(SXD   device)
		{
			// A null info, from a failed property read, yields Guid.Empty; otherwise the class
			// codes decide through InterfaceInfo.InterfaceGuid.
			InterfaceInfo   info= GetInterfaceInfo(device);
			if   (info != null)
				return info.InterfaceGuid;
			return Guid.Empty;
		}

		public static String   GetName(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return descriptor.Name;
			return   string.Empty;
		}

		/// <summary>Retrieves the class codes of a device as text</summary>
		public static String[]   GetClassCodes(String deviceId)
		{
			// Produces two strings, first from class, subclass and protocol, then from class and
			// subclass only; an unknown id gives an empty array.
			List< String>   codes= new List< string>();
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
			{
				codes.Add(string.Format(StringTable.Get(1115), descriptor.DeviceClass,  descriptor.DeviceSubClass,  descriptor.DeviceProtocol));
				codes.Add(string.Format(StringTable.Get(1192), descriptor.DeviceClass,  descriptor.DeviceSubClass));
			}

			return   codes.ToArray();
		}

		/// <summary>Retrieves the class codes of a device</summary>
		/// <returns>Whether the device was found</returns>
		public static bool   TryGetClassCodes(String deviceId,  out int deviceClass,  out int subClass,  out int protocol)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
			{
				deviceClass = descriptor.DeviceClass;
				subClass = descriptor.DeviceSubClass;
				protocol = descriptor.DeviceProtocol;
				return   true;
			}
			// -1 lies outside the byte range of the descriptor fields, so it cannot be mistaken
			// for a real code.
			deviceClass = -1;
			subClass = -1;
			protocol = -1;
			return   false;
		}

		public static int   GetDeviceNumber(String deviceId)
		{
			// 0 for an unknown id; a found descriptor may still report -1 when neither its device
			// number nor its location number was set.
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.DeviceNumber;
			return   0;
		}

		public static String   GetDriver(String deviceId)
		{
			return   string.Empty;
		}

		public static String   GetFriendlyName(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.FriendlyName;
			return   string.Empty;
		}

		public static String   GetLabel(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			// Returns the same FriendlyName as GetFriendlyName.
			if   (descriptor != null)
				return   descriptor.FriendlyName;
			return   string.Empty;
		}

		public static String   GetShortName(String deviceId)
		{
			return   deviceId;
		}

		public static String   GetIdentifier(String deviceId)
		{
			DeviceDescriptor   descriptor= ZBE.ki(deviceId);
			if   (descriptor != null)
				return   descriptor.Identifier;
			return   string.Empty;
		}

		public static bool   HasCapability(String deviceId)
		{
			bool   capable= false;

			// A non-empty id checks just that device; a null or empty id checks the enumerated
			// devices and reports true when any of them passes.
			if   (!string.IsNullOrEmpty(deviceId))
			{
				SXD   device= OpenDevice(deviceId);

				if   (XNK.I(device))
				{
					// A device counts as capable only when XBE.I with XBE.WBE.I returns YBE.I; a
					// device failing the XNK.I check stays false.
					capable = XBE.I(device, XBE.WBE.I) ==YBE.I;
					device.Close();
				}
			}
			else
			{
				// The loop does not stop at the first match, so every enumerated entry is queried.
				foreach(DeviceEntry    entry in EnumerateDevices(Guid.Empty, StringTable.Get(1249), true))
				{
					bool   entryCapable= XBE.I(IOObjectHandleCast.From(entry.Handle), XBE.WBE.I) ==YBE.I;
					if   (entryCapable) { capable = true; }
				}
			}

			return   capable;
		}

		public static DeviceProblem   GetProblem(String deviceId)
		{
			// Unknown when the device cannot be opened; otherwise the handle-based overload
			// decides and the handle is released afterwards.
			DeviceProblem   problem= DeviceProblem.Unknown;
			SXD   device= OpenDevice(deviceId);
			if   (device != null)
			{
				problem = GetProblem(device);
				XNK.I(device);
			}
			return   problem;
		}

		public static DeviceStatus   GetStatus(String deviceId)
		{
			// An unopenable device returns None.
			DeviceStatus   status= DeviceStatus.None;
			SXD   device= OpenDevice(deviceId);

			if   (device !=null)
			{
				XBE.EBE   flags;
				YBE   result= XBE.I(device, out   flags);
				// A failed query or the Z flag marks the device as going away and skips the driver
				// and start bits.
				if (result !=0 || (flags & XBE.EBE.Z) ==XBE.EBE.Z)
				{
					status = DeviceStatus.WillBeRemoved;
				}
				else
				{
					// Flag AB adds DriverLoaded and BB adds Started independently: both set gives
					// 2 | 8 = 10.
					if ((flags & XBE.EBE.AB) ==XBE.EBE.AB) status = status | DeviceStatus.DriverLoaded;
					if ((flags & XBE.EBE.BB) ==XBE.EBE.BB) status = status | DeviceStatus.Started;
				}

				DeviceDescriptor   descriptor;
				// The descriptor is looked up by id, apart from the open handle; Removable is
				// added when it is removable or not internal, so with both flags above and
				// Internal false the result is 0x400A.
				if   (TryGetDescriptor(deviceId,   out   descriptor))
				{
					if   (descriptor.Removable || !descriptor.Internal) 
					{
						status = status | DeviceStatus.Removable;
					}
				}

				XNK.I(device);
			}
			return   status;
		}

		private static DeviceProblem   GetProblem(SXD   device)
		{
			// Three outcomes are possible: DeviceNotThere on a failed query or the Z flag, None
			// when the flags differ from XBE.EBE.I, and Unknown otherwise or for a null handle.
			DeviceProblem   problem= DeviceProblem.Unknown;

			if   (device !=null)
			{
				XBE.EBE   flags;
				YBE   result= XBE.I(device, out   flags);
				if (result !=0 || (flags & XBE.EBE.Z) ==XBE.EBE.Z)
				{
					problem = DeviceProblem.DeviceNotThere;
				}
				else
				{
					if (flags != XBE.EBE.I)
						problem = DeviceProblem.None;
				}
			}
			return   problem;
		}

		public static DeviceKind   GetKind(String deviceId)
		{
			// Mirrors the flag test in GetProblem, so only Unknown or Generic can result here.
			DeviceKind   kind = DeviceKind.Unknown;

			SXD   device = OpenDevice(deviceId);
			if   (device != null)
			{
				XBE.EBE   flags;
				YBE   result= XBE.I(device, out   flags);
				if (result !=0 || (flags & XBE.EBE.Z) ==XBE.EBE.Z)
				{
					kind = DeviceKind.Unknown;
				}
				else
				{
					if (flags != XBE.EBE.I)
						kind = DeviceKind.Generic;
				}

				XNK.I(device);
			}
			return   kind;
		}

		public static bool   Eject(String deviceId,  bool openTray)
		{
			return   false;
		}

		/// <summary>Retrieves the value of a certain device property as a string</summary>
		public static String   GetProperty(String deviceId,  DeviceProperty property)
		{
			// Five properties are handled, each routed to another getter or to an empty string;
			// any other value throws NotSupportedException.
			switch   (property)
			{
			// The device number is rendered as invariant text, giving "0" for an unknown id.
			case   DeviceProperty.UiNumberFormat: { return   GetDeviceNumber(deviceId).ToString(CultureInfo.InvariantCulture); }
			case   DeviceProperty.ClassGuid: { return   GetIdentifier(deviceId); }
			case   DeviceProperty.Driver: { return   GetContainerId(deviceId).ToString(); }
			case   DeviceProperty.Unused1: { return   string.Empty; }
			case   DeviceProperty.BusTypeGuid: { return   string.Empty; }
			}
			throw   new   NotSupportedException();
		}

		public static bool   TryGetDescriptor(String deviceId, out DeviceDescriptor descriptor)
		{
			// The string overload looks up by id through ZBE.ki and the handle overload through
			// ZBE.I; both report success as a non-null descriptor.
			descriptor = ZBE.ki(deviceId);
			return   (descriptor != null);
		}

		public static bool   TryGetDescriptor(SXD device, out DeviceDescriptor descriptor)
		{
			descriptor = ZBE.I(device);
			return   (descriptor != null);
		}

		/// <summary>Finds the descriptor of a related device by its device number</summary>
		public static bool   TryFindDescriptor(String deviceId,  int number, out DeviceDescriptor descriptor)
		{
			foreach(SafeHandle      handle in GetRelatedDevices(deviceId))
			{
				SXD   related= IOObjectHandleCast.From(handle);
				DeviceDescriptor   candidate;
				if (TryGetDescriptor(related, out   candidate))
				{
					// Both numbers must be non-negative, so the -1 used for an unset device number
					// never matches, even when -1 is passed in; the first related device in
					// enumeration order wins.
					if (candidate.DeviceNumber >=0 && number >=0 && candidate.DeviceNumber == number)
					{
						descriptor = candidate;
						return true;
					}
				}
			}
			descriptor = null;
			return false;
		}

		internal static InterfaceInfo   GetInterfaceInfo(SXD   device)
		{
			TQK   properties;
			// An InterfaceInfo is built only when the read with key ABE.gq returns 0 and the ABE.Z
			// check passes; otherwise null comes back.
			YBE   result= XBE.I(device, out   properties, ABE.gq, 0);
			if (result ==0)
			{
				bool   valid= XBE.I(device, ABE.Z);
				if (valid)
				{
					InterfaceInfo   info= new InterfaceInfo(properties);
					return   info;
				}
			}
			return   null;
		}

		public static IEnumerable<SafeHandle>   GetRelatedDevices(String deviceId)
		{
			return   GetRelatedDevices(deviceId, false);
		}

		public static IEnumerable<SafeHandle>   GetRelatedDevices(String deviceId,  bool byId)
		{
			// relations stays IntPtr.Zero when the device is not found, and is still wrapped in
			// VXD, so callers get an enumerable rather than null.
			IntPtr   relations= IntPtr.Zero;

			IntPtr     list;
			XBE.I(0, out   list);
			SXD   device= XBE.I(list, deviceId);
			if (XNK.I(device))
			{
				String   relationKey;
				// byId selects the ABE.AB key, the one GetDeviceId reads; otherwise ABE.BB, the
				// key GetParent uses.
				if (byId)
				{
					relationKey = ABE.AB;
				}
				else
				{
					relationKey = ABE.BB;
				}
				XBE.I(device, relationKey, out   relations);
			}

			XBE.I(XBE.I(), list);

			return   new VXD(relations, true);
		}

		public static IEnumerable< DeviceEntry>   EnumerateDevices(Guid classGuid,  String enumerator,  bool present)
		{
			TXD   devices;
			IntPtr     list;
			XBE.I(0, out   list);
			// The set is requested with key ABE.I; EnumerateInterfaces differs in using ABE.Z and
			// handing classGuid to XXD.
			XBE.I(list, XBE.I(ABE.I), out   devices);
			XBE.I(XBE.I(), list);
			return   new   XXD(devices);
		}

		public static IEnumerable< DeviceEntry>   EnumerateInterfaces(Guid classGuid,  String enumerator,  bool present, 
			bool disabled, 
			bool unplugged)
		{
			TXD   devices;
			IntPtr     list;
			XBE.I(0, out   list);
			XBE.I(list, XBE.I(ABE.Z), out   devices);
			XBE.I(XBE.I(), list);
			return   new   XXD(devices, classGuid);
		}

		public static IInterfaceHandle   CreateInterfaceHandle(String deviceId)
		{
			return   new   InterfaceHandle(deviceId);
		}

		/// <summary>
		/// Groups a handle with its name, class Guid, problem and an optional context pointer; the
		/// four-argument constructor sets Context to IntPtr.Zero.
		/// </summary>
		public class DeviceEntry
		{
			public   String   Name;
			public SafeHandle   Handle;
			public Guid   ClassGuid;
			public   DeviceProblem   Problem;
			public   IntPtr   Context;

			public   DeviceEntry(SafeHandle handle,  String name,  Guid classGuid,  DeviceProblem problem)
				: this(handle, name, classGuid, problem, IntPtr.Zero)
			{ }

			public   DeviceEntry(SafeHandle handle,  String name,  Guid classGuid,  DeviceProblem problem,  IntPtr context)
			{
				this.Name        = name;
				this.Handle      = handle;
				this.ClassGuid   = classGuid;
				this.Problem     = problem;
				this.Context     = context;
			}
		}

		/// <summary>
		/// Adds a driver name and an integer flag word; Context is set to IntPtr.Zero because the
		/// four-argument base constructor is used.
		/// </summary>
		public class DriverDeviceEntry : DeviceEntry
		{
			public   String   Driver;
			public   int      Flags;

			public   DriverDeviceEntry(SafeHandle handle,  String name,  Guid classGuid,  DeviceProblem problem, 
				String driver,  int flags)
				: base(handle, name, classGuid, problem)
			{
				this.Driver       = driver;
				this.Flags        = flags;
			}
		}

		public class DescriptorHeader
		{
			public byte       Length; 
			public byte       DescriptorType; 
			public byte       Class; 
			public byte       SubClass; 
			public ushort     Release; 
			public byte       Protocol; 

			/// <summary>Default constructor</summary>
			public DescriptorHeader() { }
		}

		/// <summary>Describes one interface of a device</summary>
		public class InterfaceInfo
		{
			public byte      Length;
			public byte      InterfaceNumber;
			public byte      AlternateSetting;
			public byte      EndpointCount;
			public byte      Class;
			public byte      SubClass;
			public byte      Protocol;
			public byte      StringIndex;

			public String   Description;
			public String   Identifier;
			public int      Address;

			/// <summary>
			/// A null property set leaves every field at its default, zero for numbers and null for
			/// strings. Values are cast to byte without a range check, so in the default unchecked
			/// context 300 becomes 44.
			/// </summary>
			public   InterfaceInfo(TQK properties) 
			{
				if (properties !=null)
				{
					Identifier = properties.Z(StringTable.Get(1256), string.Empty);
					Description = properties.Z(StringTable.Get(1291), string.Empty);

					StringIndex = (byte)properties.EB(StringTable.Get(1328), 0);
					AlternateSetting = (byte)properties.EB(StringTable.Get(1349), 0);
					InterfaceNumber = (byte)properties.EB(StringTable.Get(1384), 0);
					Class = (byte)properties.EB(StringTable.Get(1417), 0);
					SubClass = (byte)properties.EB(StringTable.Get(1448), 0);
					Protocol = (byte)properties.EB(StringTable.Get(1485), 0);
					EndpointCount = (byte)properties.EB(StringTable.Get(1522), 0);
					Address = properties.EB(StringTable.Get(1549), 0);
				}
			}

			/// <summary>Maps the interface's class codes to a device interface Guid</summary>
			public   Guid InterfaceGuid
			{
				get
				{
					Guid   guid= Guid.Empty; 

					// Any combination not matched below returns Guid.Empty.
					switch (Class)
					{
					case 6:
						{
							if (this.SubClass ==1 && this.Protocol ==1)
							{
								guid = DeviceInterfaceGuids.PortableDevice;
							}
						} break;
					case 9:
						{
							guid = DeviceInterfaceGuids.UsbHub;
						} break;
					case 255:
						{
							// For class 255 the endpoint count narrows the match: subclass 66 with
							// protocol 1 and 2 endpoints gives DebugBridge, and the same codes
							// with 3 endpoints give Guid.Empty.
							if (SubClass ==66 && Protocol ==1)
							{
								if (EndpointCount ==2)
								{
									guid = DeviceInterfaceGuids.DebugBridge;
								}
							}
							else if (SubClass ==254 && Protocol ==2)
							{
								if (EndpointCount ==2)
								{
									guid = DeviceInterfaceGuids.VendorSpecific;
								}
							}
							else if (SubClass ==255 && Protocol ==0)
							{
								// Subclass 255 with protocol 0 needs no endpoint count and maps to
								// PortableDevice, the same Guid as class 6, subclass 1, protocol
								// 1.
								guid = DeviceInterfaceGuids.PortableDevice;
							}
						} break;
					}
					return   guid;
				}
			}
		}

		/// <summary>Contains the information known about a device</summary>
		public   class   DeviceDescriptor
		{
			public SafeHandle Handle;
			public String   Name;
			public String   FriendlyName;
			public String   Location;
			public String   Manufacturer;
			public String   Product;
			public String   SerialNumber;
			public ushort   Version;

			public byte      DeviceClass;
			public byte      DeviceSubClass;
			public byte      DeviceProtocol;
			public byte      MaxPacketSize;
			public int      ProductId;
			public int      VendorId;
			public int      Revision;
			public byte      ConfigurationCount;
			public byte      PortNumber;
			public byte      Speed;
			public byte      SerialIndex;

			public   int      Address;
			public   int      LocationNumber;
			public   int      DeviceNumber;
			public   bool     IsSelected;
			public   int      Tag;
			public   String   Identifier;
			public   Guid     ContainerId;
			public   DeviceKind      Kind;
			public   TQK      Properties;
			public   DevicePolicy      Policy;
			public   bool     Hidden;
			public   bool     Internal;
			public   bool     Removable;

			/// <summary>
			/// Starts empty; nothing in this type fills it.
			/// </summary>
			public List<InterfaceInfo>   Interfaces= new List< InterfaceInfo>();

			/// <summary>Default constructor</summary>
			public   DeviceDescriptor() { }

			/// <summary>Constructor which reads the descriptor from the device's properties</summary>
			public   DeviceDescriptor(SafeHandle handle,  String name,  String idString,  TQK properties)
			{
				this.Handle       = handle;
				this.Name        = name;
				if (properties !=null)
				{
					this.Address       = properties.EB(StringTable.Get(1549), 0);
					this.Manufacturer       = properties.I(StringTable.Get(1570));
					this.Product       = properties.I(StringTable.Get(1601));
					this.SerialNumber       = properties.I(StringTable.Get(1634));

					this.ConfigurationCount        = (byte)properties.EB(StringTable.Get(1669), 0);

					this.PortNumber        = (byte)properties.EB(StringTable.Get(1696), 0);
					this.Speed        = (byte)properties.EB(StringTable.Get(1713), 0);
					this.VendorId        = properties.EB(StringTable.Get(1740), 0);
					this.ProductId        = properties.EB(StringTable.Get(1759), 0);
					this.DeviceClass        = (byte)properties.EB(StringTable.Get(1776), 0);
					this.DeviceSubClass        = (byte)properties.EB(StringTable.Get(1801), 0);
					this.DeviceProtocol        = (byte)properties.EB(StringTable.Get(1832), 0);
					// DeviceNumber defaults to -1 and falls back to LocationNumber when absent;
					// both absent leaves -1, which TryFindDescriptor never matches.
					this.DeviceNumber        = properties.EB(StringTable.Get(1863), -1);

					this.LocationNumber = properties.EB(StringTable.Get(1878), -1);
					if (DeviceNumber <0)
						this.DeviceNumber = LocationNumber;
					this.Identifier       = properties.GB(StringTable.Get(1256), string.Empty);
					this.Policy       =(DevicePolicy)properties.EB(StringTable.Get(1901), 0);
					this.Revision        = properties.EB(StringTable.Get(1926), 0);

					this.Version        = (byte)properties.EB(StringTable.Get(1945), 0);

					this.MaxPacketSize        = (byte)properties.EB(StringTable.Get(1958), 0);
					this.SerialIndex        = (byte)properties.EB(StringTable.Get(1989), 0);
					this.Properties  = properties.BB(StringTable.Get(2026), QCE.I);
					this.Hidden      = properties.DB(StringTable.Get(2057), false);
					this.Internal      = properties.DB(StringTable.Get(2090), false);
					// Removable comes from a case-insensitive match of a string property against a
					// fixed table string, unlike Hidden and Internal, which are read as booleans.
					this.Removable = String.Equals(properties.GB(StringTable.Get(2107), string.Empty), StringTable.Get(2134), StringComparison.OrdinalIgnoreCase);
				}
			}
		}

		/// <summary>
		/// Holds a device id and, between Open and Close, an instance pointer with its method
		/// table; a new object holds nothing until Open succeeds.
		/// </summary>
		private class InterfaceHandle : IInterfaceHandle
		{
			private   String   deviceId;
			private   IntPtr     instance;
			private   XBE.QBE   instanceMethods;

			public   InterfaceHandle(String deviceId)
			{
				this.deviceId = deviceId;
			}

			/// <summary>
			/// The first interface is released after the query, but the obtained instance is kept
			/// until Close runs. Returns whether an instance is held.
			/// </summary>
			public bool   Open()
			{
				SXD   device= DeviceApi.OpenDevice(deviceId);
				IntPtr     unknown;
				int         size;

				if   (device !=null)
				{
					// XBE.I receives the Z members of the two CFType values and returns the first
					// interface pointer; a nonzero result skips the rest.
					YBE   result= XBE.I(device, ((CFType)XBE.gr).Z, ((CFType)XBE.gs).Z, out   unknown, out   size);
					if   (result == 0)
					{
						XBE.NBE   header = (XBE.NBE)Marshal.PtrToStructure(unknown, typeof(XBE.NBE));
						XBE.MBE   methods = (XBE.MBE)Marshal.PtrToStructure(header.I, typeof(XBE.MBE));
						CFUUIDBytes   interfaceId = XBE.gt.Z();
						int      hr = methods.gu(unknown, interfaceId, out   instance);
						// Only a zero hr reads the instance's method table.
						if (hr == 0)
						{
							XBE.RBE   instanceHeader = (XBE.RBE)Marshal.PtrToStructure(instance, typeof(XBE.RBE));
							instanceMethods   = (XBE.QBE)Marshal.PtrToStructure(instanceHeader.I, typeof(XBE.QBE));
						}
						methods.gw(unknown);
					}
					XNK.I(device);
				}
				// Success is judged by the instance pointer alone.
				return   instance !=IntPtr.Zero;
			}

			public void   Close()
			{
				// Fields are cleared after the call, so a second Close finds IntPtr.Zero and does
				// nothing.
				IntPtr     current= instance;
				if (current !=IntPtr.Zero)
				{
					instanceMethods.gw(current);
					instance = IntPtr.Zero;
					instanceMethods = null;
				}
			}
		}

		/// <summary>Specifies Device State</summary>
		public enum   DeviceState 
		{ 
			Active =1, 
			Disabled =2, 
			NotPresent =3, 
			Unplugged =4,
			All =5
		}

		/// <summary>
		/// DeviceDescriptor casts an integer property to this type, so a value outside 0 to 3 is
		/// kept as an unnamed member.
		/// </summary>
		public enum   DevicePolicy { Default, Primary, Secondary, Other }

		public enum   DeviceKind
		{
			Unknown    =0,
			Generic    =1,
			Phone      =2,
			Tablet     =3,
			Player     =4,
			Camera     =5,
			Storage    =6,
			Reader     =7,
			Hub        =8,
			Printer    =9,
			Other      =10
		}

		/// <summary>
		/// Values combine with |; GetStatus sets only DriverLoaded, Started, Removable and
		/// WillBeRemoved.
		/// </summary>
		[Flags]
		public enum   DeviceStatus {
			None   =0,
			DriverLoaded =2,
			Started =8,
			NeedToEnumerate =0x20,
			Legacy =0x100,
			HasProblem =0x400,
			Disableable =0x2000,
			Removable =0x4000,
			WillBeRemoved =0x40000 }

		/// <summary>
		/// The handle-based GetProblem produces only Unknown, None and DeviceNotThere; Unknown is
		/// also its starting value.
		/// </summary>
		public enum   DeviceProblem
		{
			Unknown =  -1, 
			None    = 0,
			NotConfigured    = 1,
			NeedRestart     = 14,
			WillBeRemoved      = 21,
			Disabled      = 22,
			DeviceNotThere      = 24,
			FailedInstall      = 28,
			DriverFailedPriorUnload      = 38,
			DriverFailedLoad      = 39,
			HeldForEject      = 47,
			FailedStart = 10
		}

		/// <summary>
		/// GetProperty accepts only UiNumberFormat, ClassGuid, Driver, Unused1 and BusTypeGuid;
		/// other members throw there.
		/// </summary>
		public enum   DeviceProperty {
			HardwareId = 1,
			CompatibleIds = 2,
			Unused0 = 3,
			UiNumber = 16,
			Capabilities = 15,
			Driver = 9,
			ClassGuid = 8,
			ConfigFlags = 10,
			FriendlyName = 12,
			PhysicalObjectName = 14,
			LocationInformation = 13,
			BusTypeGuid = 19,
			UiNumberFormat = 29,
			Unused1 = 5
		}

		/// <summary>
		/// Wait returns only these three values, and WaitTimedOut tests for Timeout.
		/// </summary>
		public enum   WaitResult { Signaled =0, Timeout =258, Failed =-1 }
	}
}
