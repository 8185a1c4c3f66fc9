/*
 * Returns a byte array's length as nuint; an empty array gives 0.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class LOC
	{
		internal static nuint I(byte[] bytes)
		{
			return (nuint)bytes.Length;
		}
	}
}
