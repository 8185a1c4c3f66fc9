using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Field order must match the native layout it is marshalled from.
	/// </summary>
	public struct FYD {
		public EYD I;
		public IntPtr bg;
		public IntPtr Z;
	}
}
