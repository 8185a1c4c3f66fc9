/*
 * IUnknown COM interface; AB and CB pass native code a delegate as a function pointer along with a
 * context value, so the delegate must stay referenced for as long as native code may call it.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, Guid("AFD00486-9C35-4e93-8087-A73E783453E7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface CYM
	{
		void I(YDN first, CEN second);
		
		BYM Z();
		
		void AB([MarshalAs(UnmanagedType.FunctionPtr)] XXM callback, nint context);
		
		[PreserveSig]
		YDN BB();
		
		void CB([MarshalAs(UnmanagedType.FunctionPtr)] YXM callback, nint context);
		
		[PreserveSig]
		CEN DB();
	}
}
