/*
 * Turns path strings and streams into the wrapper objects that RAI expects. WJ receives the path
 * in an OSK or the stream in a QSK, IF receives a VMK for a path or an XMK for a stream, and HB
 * receives the stream in an XMK together with the string and size. The stream overloads of WJ and
 * IF carry Obsolete attributes pointing to PutFile and GetFile. Each method returns RAI's task
 * unchanged.
 */
using System;
using System.Drawing;
using System.IO;

namespace A
{
	[TNK]
	public static class IFileManagerHelper
	{
		[TNK]
        public static IDeviceTask I(RAI I, string Z, string AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
			return I.WJ(Z, new OSK(AB), BB, CB);
		}

		/// <summary>
		/// Makes the same call as the overload above.
		/// </summary>
		[TNK]
        public static IDeviceTask Z(RAI I, string Z, string AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.WJ(Z, new OSK(AB), BB, CB);
		}

		[TNK]
		[Obsolete("Use PutFile instead.")]
        public static IDeviceTask I(RAI I, string Z, Stream AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.WJ(Z, new QSK(AB), BB, CB);
		}

		[TNK]
		[Obsolete("Use GetFile instead.")]
        public static IDeviceTask Z(RAI I, string Z, Stream AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.IF(Z, new XMK(AB), BB, CB);
		}

		[TNK]
        public static IDeviceTask AB(RAI I, string Z, string AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.IF(Z, new VMK(AB), BB, CB);
		}

		[TNK]
        public static IDeviceTask BB(RAI I, string Z, string AB, ZALRELIN.Device.SyncCompletedHandler BB, object CB)
		{
            return I.IF(Z, new VMK(AB), BB, CB);
		}

		[TNK]
        public static IDeviceTask I(RAI I, Stream Z, string AB, Size BB, ZALRELIN.Device.SyncCompletedHandler CB, object DB)
		{
			return I.HB(new XMK(Z), AB, BB, CB, DB);
		}
	}
}
