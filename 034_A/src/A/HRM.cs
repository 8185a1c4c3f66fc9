/*
 * A plain settable bag of audio encoding parameters exposed through IAudioEncodeParams. Values are
 * stored without validation. DRM.PrepareOutputs reads SampleRate and Channels for the resampler,
 * and the numeric fields read 0 until assigned.
 */
namespace A
{
	public class HRM : IAudioEncodeParams
	{
		public HRM()
		{
		}
		public uint FourCC
		{
			get
			{
				return this.fourCC;
			}
			set
			{
				this.fourCC = value;
			}
		}
		/// <summary>
		/// Passed to the audio resampler's GC property as is, so 0 reaches it unchanged if never
		/// set.
		/// </summary>
		public int SampleRate
		{
			get
			{
				return this.sampleRate;
			}
			set
			{
				this.sampleRate = value;
			}
		}
		public int Channels
		{
			get
			{
				return this.channels;
			}
			set
			{
				this.channels = value;
			}
		}
		public int Bitrate
		{
			get
			{
				return this.bitrate;
			}
			set
			{
				this.bitrate = value;
			}
		}
		public bool UseVBR
		{
			get
			{
				return this.useVbr;
			}
			set
			{
				this.useVbr = value;
			}
		}
		/// <summary>
		/// Not checked against Bitrate or UseVBR.
		/// </summary>
		public int MaxBitrate
		{
			get
			{
				return this.maxBitrate;
			}
			set
			{
				this.maxBitrate = value;
			}
		}
		public int BitsPerSample
		{
			get
			{
				return this.bitsPerSample;
			}
			set
			{
				this.bitsPerSample = value;
			}
		}
		private uint fourCC;
		private int sampleRate;
		private int channels;
		private int bitrate;
		private bool useVbr;
		private int maxBitrate;
		private int bitsPerSample;
	}
}
