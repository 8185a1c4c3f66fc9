/*
 * Native callback that receives sendlen bytes at data and reports the consumed count in putlen.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public delegate Int16 LIBMTP_DataPutFunc(IntPtr param, IntPtr priv, Int32 sendlen, IntPtr data, out Int32 putlen);
}
