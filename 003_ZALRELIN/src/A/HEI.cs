/*
 * Media item whose FQ returns an Image for a requested Size.
 */
using System.Drawing;

namespace A
{
	public interface HEI : IMediaCache, IDeviceItem, IObjectIdentifiable, IMediaTypeAndSize, ISyncItem, IThumbnailSource, IEditableTitle, ITimestampedItem, IRecordTitle
	{
		Image FQ(Size I);
	}
}
