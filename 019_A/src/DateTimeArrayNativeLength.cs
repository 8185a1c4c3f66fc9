/*
 * Returns a DateTime array's length as nuint; a null array throws.
 */
using System;

namespace A {
	internal sealed class DateTimeArrayNativeLength {
		internal static nuint Of(DateTime[] array) {
			return (nuint)array.Length;
		}
	}
}
