/*
 * Allocates a zero-filled FILETIME array; a negative length throws OverflowException.
 */
using System.Runtime.InteropServices.ComTypes;

namespace A {
	internal sealed class FILETIMEArrayFactory {
		internal static FILETIME[] Create(int length) {
			return new FILETIME[length];
		}
	}
}
