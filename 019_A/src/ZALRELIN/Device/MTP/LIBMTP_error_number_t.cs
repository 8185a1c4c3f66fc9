/*
 * Members match libmtp's error enum by position, zero meaning no error, so they must not be
 * reordered.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public enum LIBMTP_error_number_t {
		LIBMTP_ERROR_NONE,
		LIBMTP_ERROR_GENERAL,
		LIBMTP_ERROR_PTP_LAYER,
		LIBMTP_ERROR_USB_LAYER,
		LIBMTP_ERROR_MEMORY_ALLOCATION,
		LIBMTP_ERROR_NO_DEVICE_ATTACHED,
		LIBMTP_ERROR_STORAGE_FULL,
		LIBMTP_ERROR_CONNECTING,
		LIBMTP_ERROR_CANCELLED
	}
}
