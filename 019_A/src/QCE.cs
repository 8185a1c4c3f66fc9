/*
 * Holds one static TQK reference in field I, null until assigned.
 */
using A;
using Utilities;

namespace A {
	internal sealed class QCE {
		internal static TQK I;
	}
}
