/*
 * One native error-stack entry: code, text pointer, and next pointer, zero at the end.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public struct LIBMTP_error_struct {
		public LIBMTP_error_number_t errornumber;
		public IntPtr error_text;
		public IntPtr next;
	}
}
