/*
 * Enumeration of five members with implicit values 0 through 4.
 */
using A;

namespace A {
	public enum ServiceStartType {
		I,
		Z,
		AB,
		BB,
		CB
	}
}
