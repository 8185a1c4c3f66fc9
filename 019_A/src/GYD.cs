using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Part of the raw device record passed to the device open calls; field order must match native
	/// memory.
	/// </summary>
	public struct GYD {
		public IntPtr I;
		public ushort bh;
		public IntPtr Z;
		public ushort bi;
		public uint bj;
	}
}
