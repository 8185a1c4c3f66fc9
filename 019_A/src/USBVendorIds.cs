/*
 * Named USB vendor IDs; Apple's 1452 equals hexadecimal 05AC.
 */
using System.Runtime.CompilerServices;
using System.Security;

namespace A {
	public enum USBVendorIds {
		Apple = 1452
	}
}
