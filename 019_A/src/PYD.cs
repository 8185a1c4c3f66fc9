using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Native track metadata; the narrow UInt16 fields fix the padding, so no field may change
	/// width.
	/// </summary>
	public struct PYD {
		public UInt32 I;
		public UInt32 Z;
		public UInt32 AB;
		public IntPtr cr;
		public IntPtr cs;
		public IntPtr ct;
		public IntPtr BB;
		public IntPtr CB;
		public IntPtr DB;
		public IntPtr EB;
		public UInt16 cu;
		public UInt32 cv;
		public UInt32 cw;
		public UInt16 cx;
		public UInt32 cy;
		public UInt32 cz;
		public UInt16 da;
		public UInt16 db;
		/// <summary>
		/// Field widths and their order both have to match the native record.
		/// </summary>
		public UInt32 FB;
		public UInt64 dc;
		public Int32 dd;
		public LYD de;
		public IntPtr df;
	}
}
