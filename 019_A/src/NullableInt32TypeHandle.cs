/*
 * Returns the runtime type handle of Nullable<int>, distinct from int's.
 */
using System;

namespace A {
	internal sealed class NullableInt32TypeHandle {
		internal static RuntimeTypeHandle Get() {
			return typeof(int?).TypeHandle;
		}
	}
}
