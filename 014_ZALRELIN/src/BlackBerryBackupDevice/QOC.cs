/*
 * Joins three strings left to right with +, and any null part counts as empty.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class QOC
	{
		internal static string I(string first, string second, string third)
		{
			return first + second + third;
		}
	}
}
