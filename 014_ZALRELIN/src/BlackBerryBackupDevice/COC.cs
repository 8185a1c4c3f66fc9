/*
 * Returns an organization record array's length as nuint; the int Length is never negative, so the
 * cast is exact.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class COC
	{
		internal static nuint I(ContactRecord.OrganizationPropertyRecord[] records)
		{
			return (nuint)records.Length;
		}
	}
}
