/*
 * Passes both UKC operands unchanged to UKC.AB and returns its result.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class SNC
	{
		internal static UKC I(UKC left, UKC right)
		{
			return UKC.AB(left, right);
		}
	}
}
