using System;

namespace A {
	internal sealed class WGE {
		/// <summary>
		/// Handle of the long array type, for type checks done elsewhere.
		/// </summary>
		internal static RuntimeTypeHandle I() {
			return typeof(long[]).TypeHandle;
		}
	}
}
