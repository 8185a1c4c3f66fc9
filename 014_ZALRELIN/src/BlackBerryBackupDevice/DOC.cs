/*
 * Returns a string property record array's length as nuint; an empty array gives 0 and a null one
 * throws.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class DOC
	{
		internal static nuint I(ContactRecord.StringPropertyRecord[] records)
		{
			return (nuint)records.Length;
		}
	}
}
