/*
 * Struct nesting DCN, ACN and BCN, with a bool marshalled as a 4-byte Win32 BOOL.
 */
namespace A
{
	using System.Runtime.InteropServices;
	
	public struct CCN
	{
		public uint I;
		
		public DCN et;
		
		[MarshalAs(UnmanagedType.Bool)]
		public bool eu;
		
		public ACN ev;
		
		public BCN ew;
	}
}
