/*
 * Wraps the stream in an XMK and passes it, with the size, callback and state, to HB.
 */
using System.Drawing;
using System.IO;

namespace A
{
	[TNK]
	public static class IBaseFolderHelper
	{
		[TNK]
		public static IDeviceTask I(IThumbnailSource I, Stream Z, Size AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.HB(new XMK(Z), AB, BB, CB);
		}
	}
}
