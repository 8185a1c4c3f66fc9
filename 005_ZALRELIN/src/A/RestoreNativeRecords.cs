/*
 * Defines NSX, a fixed-layout numeric record, and ISX, a class that pairs one NSX record with a
 * set of string fields. The constructors of both types start the numeric record at all zeros, and
 * ISX also starts most of its strings as empty strings.
 */
namespace A {
	using System.Runtime.InteropServices;


	/// <summary>
	/// Sequential layout keeps the fields in declaration order, so their order and types fix the
	/// native layout; CharSet affects only string and char fields, which NSX does not declare.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
	public struct NSX
	{
		public long I;
		public ulong ix;
		public ulong Z;
		public long iy;
		public ulong DL;
		public ulong LL;
		public ulong WL;
		public ulong QL;
		public ulong BL;
		public ulong VL;
		public ulong OL;
		public ulong PL;
		public ulong SL;
		public ulong XL;
		public uint iz;
		public uint ja;
		public uint jb;
		public uint jc;
		public uint jd;
		public int je;
		public uint jf;
		public uint jg;
		public uint jh;
		public uint ji;
		public uint jj;
		public uint jk;
		public uint jl;
		public uint NL;
		public uint IL;
		public uint JL;
		public short jm;
		public byte jn;
		public byte jo;
		public int jp;

      /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="i">argument for differencing between the new constructor</param>
		public NSX( int i )
		{
			// Sets all 34 fields to zero, the same state as default(NSX); the int argument is
			// never read.
			this.I = 0;
			ix = 0;
			Z = 0;
			iy = 0;
			DL = 0;
			LL = 0;
			WL = 0;
			QL = 0;
			BL = 0;
			VL = 0;
			OL = 0;
			PL = 0;
			SL = 0;
			XL = 0;
			iz = 0;
			ja = 0;
			jb = 0;
			jc = 0;
			jd = 0;
			je = 0;
			jf = 0;
			jg = 0;
			jh = 0;
			ji = 0;
			jj = 0;
			jk = 0;
			jl = 0;
			jm = 0;
			jn = 0;
			jo = 0;
			jp = 0;
			NL = 0;
			IL = 0;
			JL = 0;
		}
	}



	public class ISX {

		public NSX I;
    /// <summary>
    /// The BStr marshaling applies only when an ISX is marshaled to native code; in managed use
    /// these fields are ordinary strings.
    /// </summary>
    [MarshalAs(UnmanagedType.BStr)]
		public string jq;
    [MarshalAs(UnmanagedType.BStr)]
		public string Z;
    [MarshalAs(UnmanagedType.BStr)]
		public string DL;
    [MarshalAs(UnmanagedType.BStr)]
		public string LL;
    [MarshalAs(UnmanagedType.BStr)]
		public string WL;
    [MarshalAs(UnmanagedType.BStr)]
		public string QL;
    [MarshalAs(UnmanagedType.BStr)]
		public string BL;
    [MarshalAs(UnmanagedType.BStr)]
		public string VL;
    [MarshalAs(UnmanagedType.BStr)]
		public string OL;
    [MarshalAs(UnmanagedType.BStr)]
		public string PL;
    [MarshalAs(UnmanagedType.BStr)]
    public string SL;
    [MarshalAs(UnmanagedType.BStr)]
		public string XL;
    [MarshalAs(UnmanagedType.BStr)]
		public string NL;
    [MarshalAs(UnmanagedType.BStr)]
		public string IL;

		public ISX()
		{
			// new NSX() already gives all-zero fields, and SRX.I resets the record to its default
			// again before it is copied into I.
			NSX ocx = new NSX();
			SRX.I(ref ocx);
			I = ocx;
			jq = string.Empty;
			Z = string.Empty;
			DL = string.Empty;
			LL = string.Empty;
			WL = string.Empty;
			QL = string.Empty;
			VL = string.Empty;
			OL = string.Empty;
			PL = string.Empty;
			SL = string.Empty;
			XL = string.Empty;
			NL = string.Empty;
			IL = string.Empty;
		}
	}
}
