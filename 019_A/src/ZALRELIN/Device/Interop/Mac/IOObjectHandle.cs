using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZALRELIN.Device.Interop.Mac
{
	public class IOObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Parameterless constructor for the interop marshaller; the marshaller sets the handle
		/// afterwards, and the wrapper owns the reference the native call returned.
		/// </summary>
		private IOObjectHandle() : base(true)
		{
		}

		/// <summary>
		/// Zero and -1 count as invalid handles. When ownsHandle is false, ReleaseHandle is never
		/// run for this wrapper.
		/// </summary>
		public IOObjectHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
		{
			SetHandle(handle);
		}

		/// <summary>
		/// Takes one more reference on the object (IOObjectRetain), for a wrapper that owns a handle
		/// another wrapper releases.
		/// </summary>
		public void Release()
		{
			_ = MacNativeMethods.IOObjectRetain(handle);
		}

		protected override bool ReleaseHandle()
		{
			return MacNativeMethods.IOObjectRelease(handle) == kern_return_t.SUCCESS;
		}
	}
}
