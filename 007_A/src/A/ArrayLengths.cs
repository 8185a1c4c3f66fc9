/*
 * Each class returns an array's Length widened to nuint, and a null array throws
 * NullReferenceException. Callers such as WindowsMediaTags cast the result back to int.
 */
namespace A
{
	using System;
	
	internal sealed class AGN
	{
		internal static nuint I(RZM[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class CGN
	{
		internal static nuint I(MZM[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class EIN
	{
		internal static nuint I(int[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class GGN
	{
		internal static nuint I(NZM[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class KGN
	{
		internal static nuint I(ISubtitleStreamInfo[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class YHN
	{
		internal static nuint I(string[] array)
		{
			return (nuint)array.Length;
		}
	}
	
	internal sealed class ZEN
	{
		/// <summary>
		/// ZEN measures the attribute byte buffers throughout WindowsMediaTags.
		/// </summary>
		internal static nuint I(byte[] array)
		{
			return (nuint)array.Length;
		}
	}
}
