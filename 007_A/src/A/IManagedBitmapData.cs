/*
 * COM-visible interface carrying a bitmap's width, height, stride, pixel format code, a reserved
 * int and the pixel bytes.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("BAEFC441-CD79-48b8-9275-ADCCBA0D6392"), ComVisible(true)]
	public interface IManagedBitmapData
	{
		int Width { get; set; }
		
		int Height { get; set; }
		
		int Stride { get; set; }
		
		int PixelFormat { get; set; }
		
		int Reserved { get; set; }
		
		byte[] Bits { get; set; }
	}
}
