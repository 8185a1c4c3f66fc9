/*
 * Static object field, shared process-wide and null until something assigns it.
 */
namespace A {
	internal sealed class DefaultObject {
		internal static object Value;
	}
}
