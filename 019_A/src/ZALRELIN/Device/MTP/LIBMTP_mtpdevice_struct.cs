/*
 * Mirrors libmtp's device record field by field, so order and widths must match the native layout
 * exactly; pStorage heads the storage list and errorstack the list the error-stack functions read
 * and clear.
 */
using System;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_mtpdevice_struct {
		public Byte object_bitsize;
		public IntPtr @params;
		public IntPtr usbinfo;
		public IntPtr pStorage;
		public IntPtr errorstack;
		public Byte maximum_battery_level;
		public UInt32 default_music_folder;
		public UInt32 default_playlist_folder;
		public UInt32 default_picture_folder;
		public UInt32 default_video_folder;
		public UInt32 default_organizer_folder;
		public UInt32 default_zencast_folder;
		public UInt32 default_album_folder;
		public UInt32 default_text_folder;
		public IntPtr cd;
		public IntPtr extensions;
		public Int32 cached;
		public IntPtr next;
	}
}
