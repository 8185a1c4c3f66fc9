using System;
using System.Drawing;
using System.Drawing.Imaging;
using Syromex.COM;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia.MediaInfo
{
	/// <summary>
	/// The media information service: what a media file holds, and a picture of it.
	/// </summary>
	public interface IRemoteMediaInfo
	{
		IMediaFileInfo GetMediaInfo(string fileName, IComFileProvider source, FILE_TYPE fileType, DEC_MODEL decodeModel);

		/// <summary>
		/// A frame taken at position (seconds), fitted into width x height.
		/// </summary>
		IMarshalBitmapData GetThumbnail(string fileName, IComFileProvider source, int width, int height, DEC_MODEL decodeModel, ref double position);
	}

	public static class RemoteMediaInfoHelper
	{
		public static IRemoteMediaInfo CreateInstance()
		{
			return new RemoteMediaInfo();
		}
	}

	/// <summary>
	/// The service in this process, on the decode engine of <see cref="MediaDecodeManager"/>.
	/// </summary>
	public class RemoteMediaInfo : IRemoteMediaInfo
	{
		public IMediaFileInfo GetMediaInfo(string fileName, IComFileProvider source, FILE_TYPE fileType, DEC_MODEL decodeModel)
		{
			IMediaInfo info = MediaDecodeManager.GetMediaInfo(fileName, source, fileType, decodeModel);
			if (info == null)
			{
				return null;
			}
			try
			{
				return new MediaFileInfo(info, fileName);
			}
			finally
			{
				COMHelper.DisposeComObject(info);
			}
		}

		public IMarshalBitmapData GetThumbnail(string fileName, IComFileProvider source, int width, int height, DEC_MODEL decodeModel, ref double position)
		{
			IMarshalBitmapData frame = MediaDecodeManager.GetThumbnail(fileName, source, null, decodeModel, position, true);
			if (frame == null || width <= 0 || height <= 0)
			{
				return frame;
			}
			// The frame keeps its proportions: a 1280 x 720 frame fitted into 480 x 240 is 426 x 240.
			double scale = Math.Min((double)width / frame.Width, (double)height / Math.Abs(frame.Height));
			Size size = new Size(Math.Max(1, (int)(frame.Width * scale)), Math.Max(1, (int)(Math.Abs(frame.Height) * scale)));
			using (Bitmap picture = MarshalBitmapData.ToBitmap(frame))
			using (Bitmap fitted = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb))
			{
				using (Graphics graphics = Graphics.FromImage(fitted))
				{
					graphics.DrawImage(picture, 0, 0, size.Width, size.Height);
				}
				BitmapData data = fitted.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.ReadOnly, fitted.PixelFormat);
				try
				{
					MarshalBitmapData result = new MarshalBitmapData();
					result.Width = size.Width;
					result.Height = size.Height;
					result.PixelFormat = (int)fitted.PixelFormat;
					result.Stride = data.Stride;
					result.Bits = new byte[data.Stride * size.Height];
					System.Runtime.InteropServices.Marshal.Copy(data.Scan0, result.Bits, 0, result.Bits.Length);
					return result;
				}
				finally
				{
					fitted.UnlockBits(data);
				}
			}
		}
	}
}
