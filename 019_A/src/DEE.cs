using System;

namespace A {
	internal sealed class DEE {
		/// <summary>
		/// Shared static field; it starts as null until something assigns it.
		/// </summary>
		internal static IntPtr[] I;
	}
}
