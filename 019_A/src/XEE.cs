using System;

namespace A {
	internal sealed class XEE {
		/// <summary>
		/// Length as a native unsigned size; a null array throws.
		/// </summary>
		internal static nuint I(DateTime[] array) {
			return (nuint)array.Length;
		}
	}
}
