/*
 * Compares two Guids by value through the Guid equality operator.
 */
using System;

namespace A {
	internal sealed class GuidEquality {
		internal static bool AreEqual(Guid left, Guid right) {
			return left == right;
		}
	}
}
