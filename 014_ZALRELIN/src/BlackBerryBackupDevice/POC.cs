/*
 * Holds one shared static string array slot, null until assigned.
 */
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class POC
	{
		internal static string[] I;
	}
}
