/*
 * Holds fixed device interface Guids, of which InterfaceInfo.InterfaceGuid picks PortableDevice,
 * UsbHub, DebugBridge or VendorSpecific from class codes. Three come from literal strings and the
 * rest are parsed from StringTable entries when the class is first initialized. Fields initialize
 * in textual order. A malformed entry would make the Guid constructor throw, which surfaces as a
 * TypeInitializationException on first use of any field.
 */
using System;

namespace A
{
	public static class DeviceInterfaceGuids
	{
		public static readonly Guid   UsbDevice = new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed");
		public static readonly Guid   Disk = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
		/// <summary>
		/// Each value is read from StringTable at its own offset and parsed by the Guid string
		/// constructor, so the offsets must keep pointing at well-formed Guid text.
		/// </summary>
		public static readonly Guid   Interface01 = new Guid(StringTable.Get(1));
		public static readonly Guid   Interface02 = new Guid(StringTable.Get(74));
		public static readonly Guid   Interface03 = new Guid(StringTable.Get(147));
		public static readonly Guid   PortableDevice = new Guid(StringTable.Get(220));
		public static readonly Guid   Interface04 = new Guid(StringTable.Get(293));
		public static readonly Guid   Interface05 = new Guid(StringTable.Get(366));
		public static readonly Guid   Interface06 = new Guid(StringTable.Get(439));
		public static readonly Guid   DebugBridge = new Guid(StringTable.Get(512));
		public static readonly Guid   Interface07 = new Guid(StringTable.Get(585));
		public static readonly Guid   Interface08 = new Guid(StringTable.Get(658));
		public static readonly Guid   Interface09 = new Guid(StringTable.Get(735));
		public static readonly Guid   Interface10 = new Guid(StringTable.Get(812));
		public static readonly Guid   UsbHub = new Guid(StringTable.Get(889));
		public static readonly Guid   Interface11 = new Guid(StringTable.Get(966));
		public static readonly Guid   Interface12 = new Guid(StringTable.Get(1039));
		public static readonly Guid   VendorSpecific = new Guid("f0b32be3-6678-4879-9230-e43845d805ee");
	}
}
