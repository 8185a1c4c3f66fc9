using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZALRELIN.Common
{
	public static class ImageUtils
	{
		/// <summary>
		/// The image encoded in that format.
		/// </summary>
		public static byte[] GetImageData(Image image, ImageFormat format)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, format);
				return stream.ToArray();
			}
		}
	}
}
