using System;

namespace ZALRELIN.Device.MTP {
	/// <summary>
	/// Passed by ref to the file send and destroy calls; fields must keep the native order.
	/// </summary>
	public struct LIBMTP_file_struct {
		public UInt32 item_id;
		public UInt32 parent_id;
		public UInt32 storage_id;
		public IntPtr pfilename;
		public UInt64 filesize;
		/// <summary>
		/// time_t, which is as wide as a pointer on the targets libmtp is built for.
		/// </summary>
		public nint modificationdate;
		public LIBMTP_filetype_t filetype;
		public IntPtr pNext;
	}
}
