/*
 * IUnknown COM interface; I, AB and CB throw on a failing HRESULT, while Z and BB return raw
 * values.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("8088E13D-9B88-4f48-86C6-1F0A83AA0FE0")]
	public interface BYM
	{
		AYM I();
		
		[PreserveSig]
		int Z();
		
		AYM AB(int index);
		
		[PreserveSig]
		int BB(AYM item);
		
		void CB();
	}
}
