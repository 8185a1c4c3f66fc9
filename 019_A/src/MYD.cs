using System;

namespace A {
	/// <summary>
	/// Passed by ref to the file send and destroy calls; fields must keep the native order.
	/// </summary>
	public struct MYD {
		public UInt32 I;
		public UInt32 Z;
		public UInt32 AB;
		public IntPtr cg;
		public UInt64 ch;
		public Int32 ci;
		public LYD cj;
		public IntPtr ck;
	}
}
