/*
 * Detected device as libmtp lists it, embedding its entry by value; the open functions take it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_raw_device_struct {
		public LIBMTP_device_entry_struct device_entry;
		public uint bus_location;
		public byte devnum;
	}
}
