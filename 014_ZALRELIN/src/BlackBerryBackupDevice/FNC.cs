/*
 * Allocates a char array of the given length filled with '\0'; zero gives an empty array, and a
 * negative length throws OverflowException.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class FNC
	{
		internal static char[] I(int length)
		{
			return new char[length];
		}
	}
}
