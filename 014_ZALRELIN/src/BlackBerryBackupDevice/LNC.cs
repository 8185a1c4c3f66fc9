/*
 * Tests two strings for ordinal inequality; null against null is false, and null against empty is
 * true.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class LNC
	{
		internal static bool I(string left, string right)
		{
			return left != right;
		}
	}
}
