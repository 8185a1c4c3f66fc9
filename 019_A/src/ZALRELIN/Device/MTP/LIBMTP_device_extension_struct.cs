/*
 * One node of libmtp's extension list; next points to the following node or is zero.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_device_extension_struct {
		public IntPtr name;
		public int major;
		public int minor;
		public IntPtr next;
	}
}
