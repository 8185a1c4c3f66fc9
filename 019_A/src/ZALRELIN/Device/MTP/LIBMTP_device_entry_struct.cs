/*
 * Mirrors libmtp's device entry; vendor and product point to native strings, not managed ones.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_device_entry_struct {
		public IntPtr vendor;
		public ushort vendor_id;
		public IntPtr product;
		public ushort product_id;
		public uint device_flags;
	}
}
