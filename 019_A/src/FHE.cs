/*
 * Holds one static TAE reference in field I, null until assigned.
 */
namespace A {
	internal sealed class FHE {
		internal static TAE I;
	}
}
