/*
 * Allocates a string array of the given length with every slot null; a negative length throws
 * OverflowException.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class JNC
	{
		internal static string[] I(int length)
		{
			return new string[length];
		}
	}
}
