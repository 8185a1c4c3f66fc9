/*
 * Joins two strings with +, treating a null operand as empty, so null plus null gives an empty
 * string.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class GNC
	{
		internal static string I(string first, string second)
		{
			return first + second;
		}
	}
}
