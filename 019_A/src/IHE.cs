/*
 * Holds one static QAE reference in field I, null until assigned.
 */
namespace A {
	internal sealed class IHE {
		internal static QAE I;
	}
}
