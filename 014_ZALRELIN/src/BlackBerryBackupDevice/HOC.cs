/*
 * Returns a contact group record array's length as nuint; an empty array gives 0.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class HOC
	{
		internal static nuint I(ContactGroupRecord[] records)
		{
			return (nuint)records.Length;
		}
	}
}
