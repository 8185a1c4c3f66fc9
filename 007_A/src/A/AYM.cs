/*
 * IUnknown COM interface; methods without PreserveSig throw on a failing HRESULT, while
 * PreserveSig methods return their value directly.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("390235BE-C389-4d58-B14B-72474D96E758")]
	public interface AYM
	{
		void I(FBN value);
		
		[PreserveSig]
		FBN Z();
		
		[PreserveSig]
		int AB(double value);
		
		[PreserveSig]
		double BB();
		
		void CB(nint value);
		
		[PreserveSig]
		nint DB();
	}
}
