/*
 * Sequential Unicode struct for interop: inline strings of 64 and 128 characters, a double, two
 * ints, a pointer, and an ADN callback marshalled as a function pointer.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct BDN
	{
		public uint I;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string hn;
		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string Z;
		
		public double ho;
		
		public int hp;
		
		public int hq;
		
		public nint hr;
		
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public ADN hs;
	}
}
