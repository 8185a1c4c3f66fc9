using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Native folder node; the pointers link child and sibling folders.
	/// </summary>
	public struct NYD {
		public UInt32 I;
		public UInt32 Z;
		public UInt32 AB;
		public IntPtr cl;
		public IntPtr cm;
		public IntPtr cn;
	}
}
