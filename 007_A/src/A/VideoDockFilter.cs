/*
 * Exposes one boolean of a native video filter as Docked. Each get or set wraps the filter, makes
 * one call and releases the wrapper at once.
 */
namespace A
{
	using System;
	
	
	public class VideoDockFilter : VideoFilter
	{
		public VideoDockFilter(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.RB, A.ZWM.MD)
		{
		}
		
		public A.IDockProperties Properties
		{
			get
			{
				return A.HHN.I(this.ComObject);
			}
		}
		
		public bool Docked
		{
			get
			{
				A.IDockProperties properties = this.Properties;
				System.Boolean tmpDock = properties.GetDocked();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return tmpDock;
			}
			set
			{
				A.IDockProperties properties = this.Properties;
				properties.SetDocked(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
