using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace A
{
	/// <summary>
	/// IWMHeaderInfo of the Windows Media Format SDK, up to SetAttribute: attribute count, by
	/// index, by name and set. Failures come back as the result.
	/// </summary>
	[ComImport, Guid("96406BDA-2B2B-11d3-B36B-00C04F6108FF"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), SuppressUnmanagedCodeSecurity]
	public interface IWMHeaderInfo
	{
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetAttributeCount([In] ushort streamNumber, out ushort count);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetAttributeByIndex([In] ushort index, ref ushort streamNumber, [Out, MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder name, ref ushort nameLength, out WMT_ATTR_DATATYPE type, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort length);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetAttributeByName(ref ushort streamNumber, [In, MarshalAs(UnmanagedType.LPWStr)] string name, out WMT_ATTR_DATATYPE type, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort length);
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetAttribute([In] ushort streamNumber, [In, MarshalAs(UnmanagedType.LPWStr)] string name, [In] WMT_ATTR_DATATYPE type, [In, MarshalAs(UnmanagedType.LPArray)] byte[] value, [In] ushort length);
	}

	/// <summary>
	/// WMT_ATTR_DATATYPE: DWORD, STRING, BINARY, BOOL, QWORD.
	/// </summary>
	public enum WMT_ATTR_DATATYPE
	{
		WMT_TYPE_DWORD,
		WMT_TYPE_STRING,
		WMT_TYPE_BINARY,
		WMT_TYPE_BOOL,
		WMT_TYPE_QWORD,
	}

	/// <summary>
	/// WMT_RIGHTS of a sync reader; I asks for none.
	/// </summary>
	public enum WMT_RIGHTS
	{
		I,
	}

	/// <summary>
	/// Sample flags a sync reader returns with each sample.
	/// </summary>
	public enum MEN
	{
	}
}
