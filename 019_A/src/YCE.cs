using System;

namespace A {
	internal sealed class YCE {
		/// <summary>
		/// Value equality of the two GUIDs, not reference equality.
		/// </summary>
		internal static bool I(Guid left, Guid right) {
			return left == right;
		}
	}
}
