/*
 * Allocates a string array whose elements all start as null.
 */
namespace A {
	internal sealed class WDE {
		internal static string[] I(int length) {
			return new string[length];
		}
	}
}
