namespace A
{
	public partial class ManagedBitmapData : IManagedBitmapData
	{
		/// <summary>
		/// Builds a bitmap from a copy's rows; a negative stride means the last stored row is the top
		/// one. Null gives null.
		/// </summary>
		public static System.Drawing.Bitmap kn(IManagedBitmapData source)
		{
			if (source == null)
			{
				return null;
			}
			int height = System.Math.Abs(source.Height);
			System.Drawing.Imaging.PixelFormat format = (System.Drawing.Imaging.PixelFormat)source.PixelFormat;
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(source.Width, height, format);
			System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, source.Width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, format);
			int rowLength = System.Math.Min(System.Math.Abs(source.Stride), data.Stride);
			for (int row = 0; row < height; row++)
			{
				int sourceRow = source.Stride < 0 ? height - 1 - row : row;
				System.Runtime.InteropServices.Marshal.Copy(source.Bits, sourceRow * System.Math.Abs(source.Stride), data.Scan0 + row * data.Stride, rowLength);
			}
			bitmap.UnlockBits(data);
			return bitmap;
		}
	}
}
