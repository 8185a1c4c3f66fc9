/*
 * Allocates an array of zero pointers; a negative length throws OverflowException.
 */
using System;

namespace A {
	internal sealed class IntPtrArrayFactory {
		internal static IntPtr[] Create(int length) {
			return new IntPtr[length];
		}
	}
}
