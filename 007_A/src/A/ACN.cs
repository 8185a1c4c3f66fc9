/*
 * Byte-packed struct for unmanaged interop: a uint followed by an inline array of 1024 ints.
 */
namespace A
{
	using System.Runtime.InteropServices;
	
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ACN
	{
		public uint I;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public int[] er;
	}
}
