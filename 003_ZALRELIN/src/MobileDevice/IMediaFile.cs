/*
 * A device file that also reports which MediaCategoryType it belongs to.
 */
using A;

namespace MobileDevice
{
	public interface IMediaFile : IDeviceFile, IFileItem, XVD, YJK
	{
		ZALRELIN.Device.MediaCategoryType Category { get; }
	}
}
