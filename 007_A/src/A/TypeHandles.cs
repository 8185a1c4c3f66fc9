/*
 * Each class returns the runtime type handle of one type, which callers turn back into a Type with
 * Type.GetTypeFromHandle. ThumbnailGrabber uses JIN this way to tell Marshal.PtrToStructure to
 * build a DecodedSample.
 */
namespace A
{
	using System;
	
	internal sealed class EGN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(VideoStreamFormat).TypeHandle;
		}
	}
	
	internal sealed class GIN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(IDN).TypeHandle;
		}
	}
	
	internal sealed class IFN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(DibInfoHeader).TypeHandle;
		}
	}
	
	internal sealed class IGN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(AudioStreamFormat).TypeHandle;
		}
	}
	
	internal sealed class JIN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(DecodedSample).TypeHandle;
		}
	}
	
	internal sealed class THN
	{
		internal static RuntimeTypeHandle I()
		{
			return typeof(TAN).TypeHandle;
		}
	}
	
	internal sealed class XGN
	{
		/// <summary>
		/// Handle for double, the only primitive type in the set.
		/// </summary>
		internal static RuntimeTypeHandle I()
		{
			return typeof(double).TypeHandle;
		}
	}
}
