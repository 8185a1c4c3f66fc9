using System;

namespace A {
	internal sealed class ZDE {
		/// <summary>
		/// A negative length throws; zero gives an empty array.
		/// </summary>
		internal static IntPtr[] I(int length) {
			return new IntPtr[length];
		}
	}
}
