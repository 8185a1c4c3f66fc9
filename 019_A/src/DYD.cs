/*
 * Flag-style values: Z to CB are single bits, DB sets all eight low bits.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	public enum DYD {
		I = 0,
		Z = 1,
		AB = 2,
		BB = 4,
		CB = 8,
		DB = 255
	}
}
