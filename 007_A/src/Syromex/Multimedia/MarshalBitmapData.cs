using System;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	/// <summary>
	/// Managed copy of a bitmap. ManagedBitmapData holds the same values; this class
	/// adds the readable conversions. A negative Stride marks rows stored bottom-up.
	/// </summary>
	public class MarshalBitmapData : A.ManagedBitmapData, IMarshalBitmapData
	{
		/// <summary>
		/// Copies the engine image, or gives null for no image or an empty one.
		/// </summary>
		public static MarshalBitmapData FromDibImage(IDibImage image)
		{
			MarshalBitmapData result = null;
			if (image != null && image.GetWidth() > 0 && image.GetHeight() != 0)
			{
				result = new MarshalBitmapData();
				result.Width = image.GetWidth();
				result.Height = Math.Abs(image.GetHeight());
				result.PixelFormat = (int)A.PixelFormatBitCount.Z(image.GetBitCount());
				result.Stride = image.GetStride();
				if (image.GetHeight() > 0)
				{
					result.Stride = -result.Stride;
				}
				result.Bits = new byte[image.GetImageSize()];
				Marshal.Copy(image.GetBits(), result.Bits, 0, result.Bits.Length);
			}
			return result;
		}

		public static System.Drawing.Bitmap ToBitmap(IMarshalBitmapData data)
		{
			return kn(data);
		}
	}
}
