/*
 * Returns a message thread record array's length as nuint; an empty array gives 0.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class WNC
	{
		internal static nuint I(MsgThreadRecord[] records)
		{
			return (nuint)records.Length;
		}
	}
}
