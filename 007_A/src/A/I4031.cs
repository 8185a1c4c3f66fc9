/*
 * More conversion helpers from object. MGN, MHN and ZFN use as and yield null on a mismatch, while
 * every other class casts directly and throws InvalidCastException when the type does not match.
 */
namespace A
{
	using System;
	using System.ComponentModel;
	
	internal sealed class MGN
	{
		internal static ISubtitleStream I(object value)
		{
			return value as ISubtitleStream;
		}
	}
	
	internal sealed class MHN
	{
		internal static IAudioFilterInput I(object value)
		{
			return value as IAudioFilterInput;
		}
	}
	
	internal sealed class NFN
	{
		internal static IEncodeGraph I(object value)
		{
			return (IEncodeGraph)value;
		}
	}
	
	internal sealed class NGN
	{
		internal static ITranscoder I(object value)
		{
			return (ITranscoder)value;
		}
	}
	
	internal sealed class NHN
	{
		internal static IAudioResampler I(object value)
		{
			return (IAudioResampler)value;
		}
	}
	
	internal sealed class OGN
	{
		/// <summary>
		/// Event handler casts need the exact delegate type, so a ProgressChangedEventHandler or
		/// StatusChangedEventHandler does not pass as an EventHandler.
		/// </summary>
		internal static EventHandler I(object value)
		{
			return (EventHandler)value;
		}
	}
	
	internal sealed class OHN
	{
		internal static IServerBufferingProperties I(object value)
		{
			return (IServerBufferingProperties)value;
		}
	}
	
	internal sealed class PGN
	{
		internal static ProgressChangedEventHandler I(object value)
		{
			return (ProgressChangedEventHandler)value;
		}
	}
	
	internal sealed class PHN
	{
		internal static IAudioPriority I(object value)
		{
			return (IAudioPriority)value;
		}
	}
	
	internal sealed class PIN
	{
		/// <summary>
		/// PIN gives WindowsMediaTags its IWMHeaderInfo view of the editor or reader; on a COM
		/// object, the cast asks that object for the interface.
		/// </summary>
		internal static IWMHeaderInfo I(object value)
		{
			return (IWMHeaderInfo)value;
		}
	}
	
	internal sealed class QGN
	{
		internal static StatusChangedEventHandler I(object value)
		{
			return (StatusChangedEventHandler)value;
		}
	}
	
	internal sealed class QHN
	{
		internal static IAudioFader I(object value)
		{
			return (IAudioFader)value;
		}
	}
	
	internal sealed class SHN
	{
		internal static SAN I(object value)
		{
			return (SAN)value;
		}
	}
	
	internal sealed class UHN
	{
		internal static TAN I(object value)
		{
			return (TAN)value;
		}
	}
	
	internal sealed class WHN
	{
		/// <summary>
		/// WHN casts to the COM interface CYM, so it throws if the underlying object does not
		/// support that interface.
		/// </summary>
		internal static CYM I(object value)
		{
			return (CYM)value;
		}
	}
	
	internal sealed class YEN
	{
		internal static IAudioFilterChain I(object value)
		{
			return (IAudioFilterChain)value;
		}
	}
	
	internal sealed class YFN
	{
		internal static ISourceFactory I(object value)
		{
			return (ISourceFactory)value;
		}
	}
	
	internal sealed class ZFN
	{
		internal static IMediaTags I(object value)
		{
			return value as IMediaTags;
		}
	}
	
	internal sealed class ZGN
	{
		/// <summary>
		/// ZGN targets the concrete TranscoderOutputStream class, so only that class or a subclass
		/// of it passes the cast.
		/// </summary>
		internal static TranscoderOutputStream I(object value)
		{
			return (TranscoderOutputStream)value;
		}
	}
}
