/*
 * Struct of a uint and an inline array of 512 ints, using default packing.
 */
namespace A
{
	using System.Runtime.InteropServices;
	
	public struct BCN
	{
		public uint I;
		
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
		public int[] es;
	}
}
