using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Data sink for receives; it must set putlen to the count of bytes taken from data.
	/// </summary>
	public delegate Int16 BYD(IntPtr param, IntPtr priv, Int32 sendlen, IntPtr data, out Int32 putlen);
}
