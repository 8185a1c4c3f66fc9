/*
 * Mirrors libmtp's track metadata record: every text field is a native string pointer,
 * modificationdate is pointer-wide like time_t, and next links tracks, so field order and widths
 * must match the native layout.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_track_struct {
		public UInt32 item_id;
		public UInt32 parent_id;
		public UInt32 storage_id;
		public IntPtr title;
		public IntPtr artist;
		public IntPtr composer;
		public IntPtr genre;
		public IntPtr album;
		public IntPtr date;
		public IntPtr filename;
		public UInt16 tracknumber;
		public UInt32 duration;
		public UInt32 samplerate;
		public UInt16 nochannels;
		public UInt32 wavecodec;
		public UInt32 bitrate;
		public UInt16 bitratetype;
		public UInt16 rating;
		public UInt32 usecount;
		public UInt64 filesize;
		public nint modificationdate;
		public LIBMTP_filetype_t filetype;
		public IntPtr next;
	}
}
