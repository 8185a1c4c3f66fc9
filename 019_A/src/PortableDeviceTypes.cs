using System;
using System.Runtime.InteropServices;

namespace A
{
	/// <summary>
	/// PROPVARIANT as the portable device collections pass it: the type tag, three reserved words
	/// and the two pointer-wide halves of the value.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PROPVARIANT
	{
		public ushort vt;
		public ushort wReserved1;
		public ushort wReserved2;
		public ushort wReserved3;
		public IntPtr p;
		public IntPtr p2;
	}

	/// <summary>
	/// PROPERTYKEY: the property set and the property's id in it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PROPERTYKEY
	{
		public Guid fmtid;
		public uint pid;
	}

	/// <summary>
	/// IPortableDeviceValues; the files here only hold and pass it on.
	/// </summary>
	[ComImport]
	[Guid("6848F6F2-3155-4F86-B6F5-263EEEAB3143")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPortableDeviceValues
	{
	}

	/// <summary>
	/// The PortableDevicePropVariantCollection class that IPortableDevicePropVariantCollection is created from.
	/// </summary>
	[ComImport]
	[Guid("08A99E2F-6D6D-4B80-AF5A-BAF2BCBE4CB9")]
	public class PortableDevicePropVariantCollection
	{
	}

	/// <summary>
	/// The PortableDeviceKeyCollection class that IPortableDeviceKeyCollection is created from.
	/// </summary>
	[ComImport]
	[Guid("DE2D022D-2480-43BE-97F0-D1FA2CF98F4F")]
	public class PortableDeviceKeyCollection
	{
	}

	/// <summary>
	/// The PortableDeviceValuesCollection class that IPortableDeviceValuesCollection is created from.
	/// </summary>
	[ComImport]
	[Guid("3882134D-14CF-4220-9CB4-435F86D83F60")]
	public class PortableDeviceValuesCollection
	{
	}
}
