using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Sequential layout mirrors a native record; keep field order unchanged.
	/// </summary>
	public struct IYD {
		public IntPtr I;
		public int bm;
		public int Z;
		public IntPtr bn;
	}
}
