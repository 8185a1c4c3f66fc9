namespace A
{
	/// <summary>
	/// The audio resampler: sample rate and channels, as the converter source and MediaEncoder set them.
	/// </summary>
	public class AudioResampler : AudioFilter
	{
		public AudioResampler(IAudioStreamSource _FilterGraph) : 
				base(_FilterGraph, A.ZWM.JB, A.ZWM.DD)
		{
		}
		
		public A.IAudioResampler Properties
		{
			get
			{
				return A.NHN.I(this.ComObject);
			}
		}
		
		public int SampleRate
		{
			get
			{
				A.IAudioResampler properties = this.Properties;
				int sampleRate = properties.GetSampleRate();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return sampleRate;
			}
			set
			{
				A.IAudioResampler properties = this.Properties;
				properties.SetSampleRate(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
		
		/// <summary>
		/// MediaTranscoder sets this to 2 each time a source is connected.
		/// </summary>
		public int Channels
		{
			get
			{
				A.IAudioResampler properties = this.Properties;
				int channels = properties.GetChannels();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return channels;
			}
			set
			{
				A.IAudioResampler properties = this.Properties;
				properties.SetChannels(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
