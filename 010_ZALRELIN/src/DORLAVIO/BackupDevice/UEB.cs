using System.ComponentModel;
using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serial object for media file
    /// </summary>
	internal class UEB : TEB
	{
		public MediaCategoryType Category;
	}
}
