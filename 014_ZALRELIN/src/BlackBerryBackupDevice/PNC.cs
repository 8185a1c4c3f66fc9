/*
 * Passes both UKC operands unchanged to UKC.I and returns its bool result.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class PNC
	{
		internal static bool I(UKC left, UKC right)
		{
			return UKC.I(left, right);
		}
	}
}
