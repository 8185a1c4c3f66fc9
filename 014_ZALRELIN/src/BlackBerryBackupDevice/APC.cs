/*
 * Holds one shared static byte array slot, null until a caller assigns it.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class APC
	{
		internal static byte[] I;
	}
}
