/*
 * Returns a string array's length as nuint; a null array throws.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class DNC
	{
		internal static nuint I(string[] values)
		{
			return (nuint)values.Length;
		}
	}
}
