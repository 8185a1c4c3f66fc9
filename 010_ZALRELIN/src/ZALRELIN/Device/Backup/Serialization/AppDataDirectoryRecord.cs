/*
 * A data record that pairs a StoreMedium with a directory string.
 */
using System.IO;

namespace ZALRELIN.Device.Backup.Serialization
{
	class AppDataDirectoryRecord : DataRecord
	{
		public StoreMedium StoreMedium;
		public string Directory;
	}
}
