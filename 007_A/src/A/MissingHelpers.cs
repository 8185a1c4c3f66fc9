using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace A
{
	/// <summary>
	/// The obfuscator's mark on this assembly's extension classes and methods; it does nothing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	internal sealed class TNKAttribute : Attribute
	{
	}

	/// <summary>
	/// Engine object factory under its obfuscated name; see Syromex.Common.WSInterfaceFactory.
	/// </summary>
	internal static class GWM
	{
		internal static int I(Guid clsid, object outer, int context, Guid iid, out IntPtr instance)
		{
			return Syromex.Common.WSInterfaceFactory.CreateInstance(clsid, outer, context, iid, out instance);
		}

		internal static int I(Guid clsid, object outer, int context, Guid iid, out object instance)
		{
			IntPtr unknown;
			int hr = Syromex.Common.WSInterfaceFactory.CreateInstance(clsid, outer, context, iid, out unknown);
			instance = Syromex.COM.COMHelper.SafeGetObjectForIUnknown(unknown);
			if (unknown != IntPtr.Zero)
			{
				Marshal.Release(unknown);
			}
			return hr;
		}
	}

	/// <summary>
	/// Syromex.COM.COMHelper under its obfuscated name.
	/// </summary>
	internal static class BKK
	{
		internal static object I(IntPtr unknown)
		{
			return Syromex.COM.COMHelper.SafeGetObjectForIUnknown(unknown);
		}

		internal static void I(object value)
		{
			Syromex.COM.COMHelper.DisposeComObject(value);
		}
	}

	/// <summary>
	/// Bits per pixel of a GDI+ pixel format (I) and back (Z); other formats give 0 and
	/// Undefined.
	/// </summary>
	internal static class PixelFormatBitCount
	{
		internal static int I(PixelFormat format)
		{
			return System.Drawing.Image.GetPixelFormatSize(format);
		}

		internal static PixelFormat Z(int bitCount)
		{
			switch (bitCount)
			{
				case 32:
					return PixelFormat.Format32bppRgb;
				case 24:
					return PixelFormat.Format24bppRgb;
				case 16:
					return PixelFormat.Format16bppRgb555;
				case 8:
					return PixelFormat.Format8bppIndexed;
				case 4:
					return PixelFormat.Format4bppIndexed;
				case 1:
					return PixelFormat.Format1bppIndexed;
				default:
					return PixelFormat.Undefined;
			}
		}
	}

	/// <summary>
	/// Copies size bytes between two native blocks.
	/// </summary>
	internal static class MOK
	{
		internal static void I(IntPtr source, IntPtr destination, int size)
		{
			byte[] buffer = new byte[size];
			Marshal.Copy(source, buffer, 0, size);
			Marshal.Copy(buffer, 0, destination, size);
		}
	}

	/// <summary>
	/// BB is set on Windows, where stream wrappers handed to the engine are kept rather than
	/// released at once.
	/// </summary>
	internal static class SOK
	{
		internal static bool BB
		{
			get { return ZALRELIN.Common.OSUtils.IsWindows; }
		}
	}

	internal sealed class EFN
	{
		internal static DibBitmap I;
	}

	internal sealed class DFN
	{
		internal static byte[] I;
	}

	internal sealed class GFN
	{
		internal static ManagedBitmapData I;
	}

	internal sealed class IIN
	{
		internal static System.Drawing.Bitmap I;
	}

	internal sealed class LIN
	{
		internal static CZM I;
	}

	internal sealed class NIN
	{
		internal static IWMMetadataEditor I;
	}

	internal sealed class YGN
	{
		internal static object I;
	}

	/// <summary>
	/// Converts a planar YUV 4:2:0 picture to 24-bit BGR rows (ITU-R BT.601, studio range).
	/// </summary>
	internal static class YuvConverter
	{
		internal static unsafe void ToBgr24(byte* y, int yStride, byte* u, byte* v, int uvStride, byte* destination, int width, int height, int destinationStride)
		{
			for (int row = 0; row < height; row++)
			{
				byte* yRow = y + row * yStride;
				byte* uRow = u + (row / 2) * uvStride;
				byte* vRow = v + (row / 2) * uvStride;
				byte* target = destination + row * destinationStride;
				for (int column = 0; column < width; column++)
				{
					int c = yRow[column] - 16;
					int d = uRow[column / 2] - 128;
					int e = vRow[column / 2] - 128;
					target[0] = Clamp((298 * c + 516 * d + 128) >> 8);
					target[1] = Clamp((298 * c - 100 * d - 208 * e + 128) >> 8);
					target[2] = Clamp((298 * c + 409 * e + 128) >> 8);
					target += 3;
				}
			}
		}

		private static byte Clamp(int value)
		{
			return (byte)(value < 0 ? 0 : (value > 255 ? 255 : value));
		}
	}
}
