/*
 * As-cast to long[]: null on failure; the runtime also admits ulong[].
 */
namespace A {
	internal sealed class Int64ArrayTryCast {
		internal static long[] From(object value) {
			return value as long[];
		}
	}
}
