/*
 * Holds one static SAE reference in field I, null until assigned.
 */
namespace A {
	internal sealed class GHE {
		internal static SAE I;
	}
}
