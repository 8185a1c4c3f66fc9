/*
 * Returns an address record array's length as nuint; an empty array gives 0 and a null array
 * throws NullReferenceException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class BOC
	{
		internal static nuint I(ContactRecord.AddressPropertyRecord[] records)
		{
			return (nuint)records.Length;
		}
	}
}
