using System;

namespace A {
	internal sealed class YGE {
		/// <summary>
		/// Handle of the ulong array type, for type checks done elsewhere.
		/// </summary>
		internal static RuntimeTypeHandle I() {
			return typeof(ulong[]).TypeHandle;
		}
	}
}
