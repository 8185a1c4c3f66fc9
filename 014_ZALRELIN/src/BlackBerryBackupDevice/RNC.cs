/*
 * Passes both UKC operands unchanged to UKC.BB and returns its result.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class RNC
	{
		internal static UKC I(UKC left, UKC right)
		{
			return UKC.BB(left, right);
		}
	}
}
