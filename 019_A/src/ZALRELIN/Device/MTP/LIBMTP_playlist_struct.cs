/*
 * Native playlist record: pTracks points to no_tracks uint track IDs and pNext to the next
 * playlist.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_playlist_struct {
		public UInt32 playlist_id;
		public UInt32 parent_id;
		public UInt32 storage_id;
		public IntPtr pname;
		public IntPtr pTracks;
		public UInt32 no_tracks;
		public IntPtr pNext;
	}
}
