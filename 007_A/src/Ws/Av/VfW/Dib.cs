using System;
using System.Runtime.InteropServices;

namespace Ws.Av.VfW
{
	/// <summary>
	/// BITMAPINFOHEADER: its size, the width and height (positive height for rows
	/// stored bottom-up), the bits per pixel and the image size in bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct DibInfoHeader
	{
		public int size;
		public int width;
		public int height;
		public short planes;
		public short bitCount;
		public int compression;
		public int imageSize;
		public int xPelsPerMeter;
		public int yPelsPerMeter;
		public int colorsUsed;
		public int colorsImportant;

		/// <summary>
		/// An uncompressed header. A positive stride means rows top-down, which a DIB marks with a
		/// negative height.
		/// </summary>
		public DibInfoHeader(int width, int height, int bitCount, int stride)
		{
			this.size = Marshal.SizeOf(typeof(DibInfoHeader));
			this.width = width;
			this.height = stride > 0 ? -Math.Abs(height) : Math.Abs(height);
			this.planes = 1;
			this.bitCount = (short)bitCount;
			this.compression = 0;
			this.imageSize = Math.Abs(stride) * Math.Abs(height);
			this.xPelsPerMeter = 0;
			this.yPelsPerMeter = 0;
			this.colorsUsed = 0;
			this.colorsImportant = 0;
		}
	}
}
