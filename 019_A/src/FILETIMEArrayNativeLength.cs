/*
 * Returns a FILETIME array's length as nuint; a null array throws.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace A {
	internal sealed class FILETIMEArrayNativeLength {
		internal static nuint Of(FILETIME[] array) {
			return (nuint)array.Length;
		}
	}
}
