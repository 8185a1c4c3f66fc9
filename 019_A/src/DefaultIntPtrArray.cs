/*
 * Static IntPtr array field, shared process-wide and null until assigned.
 */
using System;

namespace A {
	internal sealed class DefaultIntPtrArray {
		internal static IntPtr[] Value;
	}
}
