/*
 * Wraps one native audio filter and exposes its server buffering switch as a boolean. Each get or
 * set takes a fresh properties wrapper, makes one call on it and releases it before returning.
 */
namespace A
{
	using System;
	
	
	public class AudioBufferingFilter : AudioFilter
	{
		public AudioBufferingFilter(IAudioStreamSource _FilterGraph) : 
				base(_FilterGraph, A.ZWM.KB, A.ZWM.ED)
		{
		}
		
		public A.IServerBufferingProperties Properties
		{
			get
			{
				return A.OHN.I(this.ComObject);
			}
		}
		
		public bool DisableServerBuffering
		{
			get
			{
				A.IServerBufferingProperties properties = this.Properties;
				System.Boolean disableServerBuffering = properties.GetDisableServerBuffering();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return disableServerBuffering;
			}
			set
			{
				A.IServerBufferingProperties properties = this.Properties;
				properties.SetDisableServerBuffering(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
