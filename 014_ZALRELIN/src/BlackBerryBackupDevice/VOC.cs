/*
 * Holds one shared static KMN slot, at its default value until assigned.
 */
namespace BlackBerryBackupDevice
{
	sealed class VOC
	{
		internal static KMN I;
	}
}
