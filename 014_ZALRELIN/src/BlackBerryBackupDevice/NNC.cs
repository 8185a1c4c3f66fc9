/*
 * Holds one shared static PhotoFolder slot, at its default value until assigned.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class NNC
	{
		internal static PhotoFolder I;
	}
}
