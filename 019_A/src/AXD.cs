/*
 * Declares a dual COM interface, created through the YWD coclass and extending ZWD, whose single
 * method takes a BXD mode and returns three out values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A
{
	[ComImport]
	[Guid("1410F019-7F2B-425B-A731-11F502BE0409")]
	[CoClass(typeof(YWD))]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface AXD : ZWD
	{
		Boolean I(Int32 id, String first, String second, String third, Int32 value, Boolean flag, BXD mode, out Int32 result, out Int64 size, out Int32 code);
	}
}
