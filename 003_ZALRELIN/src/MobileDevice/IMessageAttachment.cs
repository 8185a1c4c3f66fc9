/*
 * An attachment stored as a device file that can render a thumbnail Image at a requested size.
 */
using A;
using System.Drawing;

namespace MobileDevice
{
	public interface IMessageAttachment : IDeviceFile, XVD, DNH, IFileItem, YJK
	{
		Image GetThumbnail(Size size);
	}
}
