/*
 * Typed conversion helpers for values held as object. Classes that use as return null when the
 * value is not of the target type, while the direct casts throw InvalidCastException.
 */
namespace A
{
	internal sealed class DHN
	{
		/// <summary>
		/// With as, a mismatched value does not throw, so the caller has to check the result for
		/// null.
		/// </summary>
		internal static IVideoFilterOutput I(object value)
		{
			return value as IVideoFilterOutput;
		}
	}
	
	internal sealed class EHN
	{
		internal static IVideoFilterInput I(object value)
		{
			return value as IVideoFilterInput;
		}
	}
	
	internal sealed class FGN
	{
		internal static VideoStreamFormat I(object value)
		{
			return (VideoStreamFormat)value;
		}
	}
	
	internal sealed class FHN
	{
		/// <summary>
		/// On a COM object, casting to an imported interface such as IVideoScaler asks the object
		/// for that interface and throws if the object does not support it.
		/// </summary>
		internal static IVideoScaler I(object value)
		{
			return (IVideoScaler)value;
		}
	}
	
	internal sealed class GHN
	{
		internal static IFrameRateConverterProperties I(object value)
		{
			return (IFrameRateConverterProperties)value;
		}
	}
	
	internal sealed class HHN
	{
		internal static IDockProperties I(object value)
		{
			return (IDockProperties)value;
		}
	}
	
	internal sealed class HIN
	{
		internal static UXM I(object value)
		{
			return (UXM)value;
		}
	}
	
	internal sealed class IHN
	{
		internal static IBorderProperties I(object value)
		{
			return (IBorderProperties)value;
		}
	}
	
	internal sealed class JGN
	{
		internal static AudioStreamFormat I(object value)
		{
			return (AudioStreamFormat)value;
		}
	}
	
	internal sealed class JHN
	{
		internal static IOverlayList I(object value)
		{
			return (IOverlayList)value;
		}
	}
	
	internal sealed class KFN
	{
		internal static ISampleSource I(object value)
		{
			return (ISampleSource)value;
		}
	}
	
	internal sealed class KHN
	{
		internal static FWM I(object value)
		{
			return (FWM)value;
		}
	}
	
	internal sealed class KIN
	{
		/// <summary>
		/// KIN converts the object produced by Marshal.PtrToStructure into the DecodedSample that
		/// ThumbnailGrabber inspects.
		/// </summary>
		internal static DecodedSample I(object value)
		{
			return (DecodedSample)value;
		}
	}
	
	internal sealed class LFN
	{
		/// <summary>
		/// A delegate cast succeeds only for that exact delegate type; a different delegate type
		/// with the same signature does not pass.
		/// </summary>
		internal static EncodeProgressEventHandler I(object value)
		{
			return (EncodeProgressEventHandler)value;
		}
	}
	
	internal sealed class LHN
	{
		internal static IAudioFilterOutput I(object value)
		{
			return value as IAudioFilterOutput;
		}
	}
}
