/*
 * Returns a FileRecord array's length as nuint; a null array throws.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class HNC
	{
		internal static nuint I(FileRecord[] items)
		{
			return (nuint)items.Length;
		}
	}
}
