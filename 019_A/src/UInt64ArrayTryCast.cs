/*
 * As-cast to ulong[]: null on failure; the runtime also admits long[].
 */
namespace A {
	internal sealed class UInt64ArrayTryCast {
		internal static ulong[] From(object value) {
			return value as ulong[];
		}
	}
}
