/*
 * Native callback that supplies up to wantlen bytes into data and reports gotlen.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace ZALRELIN.Device.MTP {
	public delegate Int16 LIBMTP_DataGetFunc(IntPtr param, IntPtr priv, Int32 wantlen, IntPtr data, out Int32 gotlen);
}
