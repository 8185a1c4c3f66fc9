/*
 * Each class allocates a new array of its element type with the given length. A length of zero
 * gives an empty array, and a negative length throws OverflowException.
 */
namespace A
{
	internal sealed class AIN
	{
		internal static object[] I(int length)
		{
			return new object[length];
		}
	}
	
	internal sealed class BGN
	{
		internal static RZM[] I(int length)
		{
			return new RZM[length];
		}
	}
	
	internal sealed class CIN
	{
		internal static char[] I(int length)
		{
			return new char[length];
		}
	}
	
	internal sealed class DGN
	{
		internal static WZM[] I(int length)
		{
			return new WZM[length];
		}
	}
	
	internal sealed class DIN
	{
		/// <summary>
		/// DIN backs the 256-entry luma histogram in ThumbnailGrabber.
		/// </summary>
		internal static int[] I(int length)
		{
			return new int[length];
		}
	}
	
	internal sealed class HGN
	{
		internal static XZM[] I(int length)
		{
			return new XZM[length];
		}
	}
	
	internal sealed class JFN
	{
		/// <summary>
		/// JFN sizes the attribute buffers in WindowsMediaTags, including zero-length ones.
		/// </summary>
		internal static byte[] I(int length)
		{
			return new byte[length];
		}
	}
	
	internal sealed class LGN
	{
		internal static YZM[] I(int length)
		{
			return new YZM[length];
		}
	}
	
	internal sealed class ZHN
	{
		internal static string[] I(int length)
		{
			return new string[length];
		}
	}
}
