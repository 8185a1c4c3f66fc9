/*
 * Three-member enumeration passed as the mode argument of AXD.I.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A
{
	public enum BXD
	{
		I,
		Z,
		AB
	}
}
