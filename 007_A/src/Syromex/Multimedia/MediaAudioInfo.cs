/*
 * Holds one audio stream's description. The shared stream fields come from MediaStreamInfo, and
 * the sample rate, channel count, bits per sample, bytes per second and capability flags come
 * either from a marshaled CWSAudioInfo or from another IMediaAudioInfo. The setters are private,
 * so every value is fixed at construction.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaAudioInfo : MediaStreamInfo, IMediaAudioInfo
	{
		public MediaAudioInfo(IStreamInfo streamInfo, CWSAudioInfo source) : base(streamInfo)
		{
			SampleRate		= source.SampleRate;
			Channels		= source.Channels;
			BitSperSample	= source.BitSperSample;
			ByteSperSecond		= source.ByteSperSecond;
			CapsFlag		= source.CapsFlag;
		}

		/// <summary>
		/// MediaAudioInfos uses this copy constructor when it copies a list; the base call copies
		/// the shared stream fields before the audio fields.
		/// </summary>
		public MediaAudioInfo(IMediaAudioInfo streamInfo):base(streamInfo)
		{
			SampleRate		= streamInfo.SampleRate;
			Channels		= streamInfo.Channels;
			BitSperSample	= streamInfo.BitSperSample;
			ByteSperSecond		= streamInfo.ByteSperSecond;
			CapsFlag		= streamInfo.CapsFlag;
		}

		#region IMediaAudioInfo Support

		public int SampleRate
		{
			get;
			private set;
		}

		public int Channels
		{
			get;
			private set;
		}

		public int BitSperSample
		{
			get;
			private set;
		}

		public int ByteSperSecond
		{
			get;
			private set;
		}
		
		public MEDIA_CAPABILITIES CapsFlag
		{
			get;
			private set;
		}
		#endregion
	}
}
