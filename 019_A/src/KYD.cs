using System;

namespace A {
	/// <summary>
	/// Passed by ref to every libmtp device call, so this layout must match the native device
	/// struct exactly.
	/// </summary>
	public struct KYD {
		public Byte I;
		public IntPtr bv;
		public IntPtr Z;
		public IntPtr AB;
		public IntPtr BB;
		public Byte bw;
		public UInt32 bx;
		public UInt32 bz;
		public UInt32 ca;
		public UInt32 cb;
		public UInt32 CB;
		public UInt32 DB;
		public UInt32 EB;
		public UInt32 FB;
		public IntPtr cc;
		public IntPtr cd;
		public Int32 ce;
		public IntPtr cf;
	}
}
