/*
 * Exposes two settings of a native video filter, a buffer time as a double and a device timestamp
 * switch. Every accessor wraps the filter once, makes one call and releases the wrapper.
 */
namespace A
{
	using System;
	
	
	public class FrameRateConverter : VideoFilter
	{
		public FrameRateConverter(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.LB, A.ZWM.FD)
		{
		}
		
		/// <summary>
		/// Each read yields a new wrapper. Code outside this class that reads it must release it,
		/// as the accessors here do.
		/// </summary>
		public A.IFrameRateConverterProperties Properties
		{
			get
			{
				return A.GHN.I(this.ComObject);
			}
		}
		
		public double MaxBufferTime
		{
			get
			{
				A.IFrameRateConverterProperties properties = this.Properties;
				double maxBufferTime = properties.GetMaxBufferTime();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return maxBufferTime;
			}
			set
			{
				A.IFrameRateConverterProperties properties = this.Properties;
				properties.SetMaxBufferTime(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
		
		public bool UseDeviceTimestamp
		{
			get
			{
				A.IFrameRateConverterProperties properties = this.Properties;
				System.Boolean useDeviceTimestamp = properties.GetUseDeviceTimestamp();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return useDeviceTimestamp;
			}
			set
			{
				A.IFrameRateConverterProperties properties = this.Properties;
				properties.SetUseDeviceTimestamp(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
