/*
 * As-cast to uint[]: null on failure; the runtime also admits int[].
 */
namespace A {
	internal sealed class UInt32ArrayTryCast {
		internal static uint[] From(object value) {
			return value as uint[];
		}
	}
}
