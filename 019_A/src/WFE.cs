using System;

namespace A {
	internal sealed class WFE {
		/// <summary>
		/// Handle of the nullable int type, for type checks done elsewhere.
		/// </summary>
		internal static RuntimeTypeHandle I() {
			return typeof(int?).TypeHandle;
		}
	}
}
