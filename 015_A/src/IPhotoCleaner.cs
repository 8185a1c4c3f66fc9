using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Photo operations: find, delete and compress, each reporting progress.
	/// </summary>
	public interface IPhotoCleaner
	{
		IDeviceTask I(ProgressInfoCallback dcb, object userdata);

		IDeviceTask Z(PhotoFoundCallback scb, PhotoProgressCallback pcb, SyncCompletedHandler syncCompletedHandler, object userdata);

		/// <summary>
		/// The size argument of PhotoProgressCallback reports how much each deleted photo frees.
		/// </summary>
		IDeviceTask AB(IList<IAlbumPhoto> deletedPhotos, string userName, PhotoProgressCallback pcb, SyncCompletedHandler syncCompletedHandler, object userdata);

		void BB(IAlbumPhoto img, CompressOneCallback compressOneCallback);

		IAlbumPhotoCollection CB
		{
			get;
		}
	}
}
