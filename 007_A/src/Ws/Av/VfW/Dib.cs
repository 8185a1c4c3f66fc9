using System;
using System.Runtime.InteropServices;

namespace Ws.Av.VfW
{
	/// <summary>
	/// BITMAPINFOHEADER: hz is its size, Z and AB the width and height (positive height for rows
	/// stored bottom-up), ib the bits per pixel and CB the image size in bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HDN
	{
		public int hz;
		public int Z;
		public int AB;
		public short planes;
		public short ib;
		public int compression;
		public int CB;
		public int xPelsPerMeter;
		public int yPelsPerMeter;
		public int colorsUsed;
		public int colorsImportant;

		/// <summary>
		/// An uncompressed header. A positive stride means rows top-down, which a DIB marks with a
		/// negative height.
		/// </summary>
		public HDN(int width, int height, int bitCount, int stride)
		{
			this.hz = Marshal.SizeOf(typeof(HDN));
			this.Z = width;
			this.AB = stride > 0 ? -Math.Abs(height) : Math.Abs(height);
			this.planes = 1;
			this.ib = (short)bitCount;
			this.compression = 0;
			this.CB = Math.Abs(stride) * Math.Abs(height);
			this.xPelsPerMeter = 0;
			this.yPelsPerMeter = 0;
			this.colorsUsed = 0;
			this.colorsImportant = 0;
		}
	}
}
