/*
 * Holds one static VAE reference in field I, null until assigned.
 */
namespace A {
	internal sealed class PHE {
		internal static VAE I;
	}
}
