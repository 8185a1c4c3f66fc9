/*
 * Holds one shared static LNN slot, at its default value until assigned.
 */
namespace BlackBerryBackupDevice
{
	sealed class TOC
	{
		internal static LNN I;
	}
}
