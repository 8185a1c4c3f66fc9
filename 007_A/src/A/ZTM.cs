/*
 * Holds one static CKM reference, I, shared across the assembly.
 */
using System.IO.Ports;
using System.Runtime.CompilerServices;
using Utility;
namespace A {
	internal sealed class ZTM {
		internal static CKM I;
	}
}
