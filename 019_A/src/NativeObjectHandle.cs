using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace A
{
	internal class NativeObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Parameterless constructor for the interop marshaller; the marshaller sets the handle
		/// afterwards.
		/// </summary>
		private NativeObjectHandle() : base(false)
		{
		}

		/// <summary>
		/// Zero and -1 count as invalid handles. When ownsHandle is false, ReleaseHandle is never
		/// run for this wrapper.
		/// </summary>
		public NativeObjectHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
		{
			SetHandle(handle);
		}

		public void Release()
		{
			_ = XBE.Z(handle);
		}

		protected override bool ReleaseHandle()
		{
			return XBE.ke(handle) == YBE.I;
		}
	}
}
