/*
 * Joins all strings of an array in order; null elements count as empty, and a null array throws
 * ArgumentNullException.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class ONC
	{
		internal static string I(string[] parts)
		{
			return string.Concat(parts);
		}
	}
}
