/*
 * Returns the runtime type handle of the long array type.
 */
using System;

namespace A {
	internal sealed class Int64ArrayTypeHandle {
		internal static RuntimeTypeHandle Get() {
			return typeof(long[]).TypeHandle;
		}
	}
}
