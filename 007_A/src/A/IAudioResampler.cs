namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, Guid("CDC6C251-70B0-42d0-B800-978AC93428A7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioResampler
	{
		void I(int value);
		
		[PreserveSig]
		int Z();
		
		void AB(int value);
		
		[PreserveSig]
		int BB();
	}
}
