/*
 * Allocates a zero-filled long array; a negative length throws OverflowException.
 */
namespace A {
	internal sealed class Int64ArrayFactory {
		internal static long[] Create(int length) {
			return new long[length];
		}
	}
}
