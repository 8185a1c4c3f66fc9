/*
 * Returns the runtime type handle of Nullable<uint>, distinct from uint's.
 */
using System;

namespace A {
	internal sealed class NullableUInt32TypeHandle {
		internal static RuntimeTypeHandle Get() {
			return typeof(uint?).TypeHandle;
		}
	}
}
