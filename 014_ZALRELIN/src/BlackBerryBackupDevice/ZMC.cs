/*
 * Holds one shared static BlackBerryDevice slot, at its default value until assigned.
 */
namespace BlackBerryBackupDevice
{
	sealed class ZMC
	{
		internal static BlackBerryDevice I;
	}
}
