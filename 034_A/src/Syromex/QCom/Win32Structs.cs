using System;
using System.Runtime.InteropServices;

namespace Syromex.QCom
{
    /// <summary>
    /// The Win32 BITMAPINFOHEADER of an uncompressed bitmap with rows stored bottom-up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;

        /// <summary>
        /// Rows are padded to whole 32-bit words, so 3 pixels of 24 bits take 12 bytes a row.
        /// </summary>
        public BITMAPINFOHEADER(int width, int height, int bitCount)
        {
            this.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
            this.biWidth = width;
            this.biHeight = height;
            this.biPlanes = 1;
            this.biBitCount = (short)bitCount;
            this.biCompression = 0;
            this.biSizeImage = (width * bitCount + 31) / 32 * 4 * Math.Abs(height);
            this.biXPelsPerMeter = 0;
            this.biYPelsPerMeter = 0;
            this.biClrUsed = 0;
            this.biClrImportant = 0;
        }
    }

    /// <summary>
    /// A Win32 RECT; handed through to the engine unread.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
    }
}
