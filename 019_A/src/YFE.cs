using System;

namespace A {
	internal sealed class YFE {
		/// <summary>
		/// Handle of the nullable uint type, for type checks done elsewhere.
		/// </summary>
		internal static RuntimeTypeHandle I() {
			return typeof(uint?).TypeHandle;
		}
	}
}
