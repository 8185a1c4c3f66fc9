/*
 * Holds one shared static MemoryStream slot, null until assigned.
 */
using System.IO;

namespace BlackBerryBackupDevice
{
	sealed class ZOC
	{
		internal static MemoryStream I;
	}
}
