using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Passed by ref to playlist create and update; BB counts the entries behind the array pointer.
	/// </summary>
	public struct OYD {
		public UInt32 I;
		public UInt32 Z;
		public UInt32 AB;
		public IntPtr co;
		public IntPtr cp;
		public UInt32 BB;
		public IntPtr cq;
	}
}
