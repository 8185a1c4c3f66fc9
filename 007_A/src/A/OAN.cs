namespace A
{
	/// <summary>
	/// Audio and video stream index selection on the stream chain object.
	/// </summary>
	public class OAN : AudioFilter
	{
		public OAN(IAudioStreamSource _FilterGraph) : 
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
		
		public int AudioStream
		{
			get
			{
				A.IAudioResampler properties = this.Properties;
				int audio = properties.Z();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return audio;
			}
			set
			{
				A.IAudioResampler properties = this.Properties;
				properties.I(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
		
		/// <summary>
		/// MediaTranscoder sets this to 2 each time a source is connected.
		/// </summary>
		public int VideoStream
		{
			get
			{
				A.IAudioResampler properties = this.Properties;
				int video = properties.BB();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return video;
			}
			set
			{
				A.IAudioResampler properties = this.Properties;
				properties.AB(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
