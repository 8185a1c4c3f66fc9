/*
 * Holds one shared static AZH slot, at its default value until assigned.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class BNC
	{
		internal static AZH I;
	}
}
