/*
 * Turns paths and streams into the wrapper objects that IMediaCache's task methods take: FB
 * receives a VMK for a path or an XMK for a stream, GB an OSK or a QSK, HB an XMK with a size, and
 * IB a QSK. Each method returns the cache's task as is. The stream overloads of FB, GB and HB are
 * marked Obsolete.
 */
#region Using Directives
using System;
#endregion // Using Directives

using System.Drawing;
using System.IO;

namespace A
{
	[TNK]
	public static class IFileMediaHelper
	{
		[TNK]
		public static IDeviceTask I(IMediaCache I, string Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB)
		{
			return I.FB(new VMK(Z), AB, BB);
		}

		[TNK]
		[Obsolete("Use Get instead.")]
        public static IDeviceTask I(IMediaCache I, Stream Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB)
		{
            return I.FB(new XMK(Z), AB, BB);
		}

		[TNK]
        public static IDeviceTask Z(IMediaCache I, string Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB)
		{
            return I.GB(new OSK(Z), AB, BB);
		}

		[TNK]
		[Obsolete("Use Put instead.")]
        public static IDeviceTask Z(IMediaCache I, Stream Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB)
		{
            return I.GB(new QSK(Z), AB, BB);
		}

		[TNK]
		[Obsolete("Use IStreamStorage instead.")]
        public static IDeviceTask I(IMediaCache I, Stream Z, Size AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.HB(new XMK(Z), AB, BB, CB);
		}

		[TNK]
        public static IDeviceTask AB(IMediaCache I, Stream Z, ZALRELIN.Device.SyncCompletedHandler AB, object BB)
		{
            return I.IB(new QSK(Z), AB, BB);
		}
	}
}
