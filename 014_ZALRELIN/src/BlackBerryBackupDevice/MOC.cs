/*
 * Concatenates the ToString results of two objects via string.Concat; a null argument adds an
 * empty string.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class MOC
	{
		internal static string I(object first, object second)
		{
			return string.Concat(first, second);
		}
	}
}
