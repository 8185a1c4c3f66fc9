/*
 * COM interface that sets and reads back four doubles together; both methods return the raw
 * HRESULT through PreserveSig instead of throwing.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E2EA8730-B88E-48a9-AE1E-09E9A5ECC99C")]
	public interface IAudioFader
	{
		[PreserveSig]
		int SetFadeInOutTime(double x, double y, double width, double height);
		
		[PreserveSig]
		int GetFadeInOutTime(out double x, out double y, out double width, out double height);
	}
}
