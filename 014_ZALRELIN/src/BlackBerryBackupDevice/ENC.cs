/*
 * Compares two strings by ordinal value with ==; two nulls are equal, but null and empty are not.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class ENC
	{
		internal static bool I(string left, string right)
		{
			return left == right;
		}
	}
}
