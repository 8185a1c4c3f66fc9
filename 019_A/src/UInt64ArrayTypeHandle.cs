/*
 * Returns the runtime type handle of the ulong array type.
 */
using System;

namespace A {
	internal sealed class UInt64ArrayTypeHandle {
		internal static RuntimeTypeHandle Get() {
			return typeof(ulong[]).TypeHandle;
		}
	}
}
