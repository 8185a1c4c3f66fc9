/*
 * A named media category tagged with its MediaCategoryType.
 */
using A;
using ZALRELIN.Device;

namespace MobileDevice
{
	public interface IMediaCategory : ANH
	{
		string Name { get; }

		MediaCategoryType Category { get; }
	}
}
