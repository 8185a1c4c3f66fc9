/*
 * P/Invoke entry points into WMVCore.dll that create a Windows Media metadata editor or a
 * synchronous reader; both return the HRESULT as an int and hand back the COM object through out.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace A
{
	internal class WMVCore
	{
		[DllImport("WMVCore.dll", EntryPoint = "WMCreateEditor", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int WMCreateEditor([MarshalAs(UnmanagedType.Interface)] out IWMMetadataEditor editor);
		
		[DllImport("WMVCore.dll", EntryPoint = "WMCreateSyncReader", SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern int WMCreateSyncReader(nint certificate, WMT_RIGHTS rights, out IWMSyncReader reader);
	}
}
