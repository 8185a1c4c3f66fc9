/*
 * Allocates a zero-filled byte array of the given length; a negative length throws
 * OverflowException.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class OOC
	{
		internal static byte[] I(int length)
		{
			return new byte[length];
		}
	}
}
