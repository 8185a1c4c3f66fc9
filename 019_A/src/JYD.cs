using System;

namespace A {
	/// <summary>
	/// Sequential layout mirrors a native record; keep field order and widths unchanged.
	/// </summary>
	public struct JYD {
		public UInt32 I;
		public UInt16 bo;
		public UInt16 Z;
		public UInt16 AB;
		public UInt64 bp;
		public UInt64 bq;
		public UInt64 br;
		public IntPtr bs;
		public IntPtr bt;
		public IntPtr bu;
		public IntPtr BB;
	}
}
