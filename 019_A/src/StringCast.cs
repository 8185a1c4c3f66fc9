/*
 * Casts object to string; null passes, other types throw InvalidCastException.
 */
namespace A {
	internal sealed class StringCast {
		internal static string From(object value) {
			return (string)value;
		}
	}
}
