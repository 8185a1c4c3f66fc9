/*
 * Conversions between raw pointers, nint values and GCHandles for the unsafe code; for example,
 * ThumbnailGrabber passes frame planes and bitmap scan lines through FFN.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	internal sealed class AFN
	{
		internal static unsafe nint I(void* pointer)
		{
			return (IntPtr)pointer;
		}
	}
	
	internal sealed class BFN
	{
		internal static bool I(IntPtr left, nint right)
		{
			return left == right;
		}
	}
	
	internal sealed class CFN
	{
		internal static bool I(IntPtr left, nint right)
		{
			return left != right;
		}
	}
	
	internal sealed class FFN
	{
		internal static unsafe void* I(nint value)
		{
			return (void*)(IntPtr)value;
		}
	}
	
	internal sealed class RHN
	{
		/// <summary>
		/// Converting zero into a GCHandle throws InvalidOperationException; XHN produces the value
		/// that RHN turns back into the handle.
		/// </summary>
		internal static GCHandle I(nint value)
		{
			return (GCHandle)(IntPtr)value;
		}
	}
	
	internal sealed class XHN
	{
		internal static nint I(GCHandle handle)
		{
			return (IntPtr)handle;
		}
	}
}
