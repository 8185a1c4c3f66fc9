/*
 * Exposes one bitmap from a native video filter. GetTitle wraps the filter, takes the bitmap,
 * releases the wrapper and returns the bitmap unreleased.
 */
namespace A
{
	public class MAN : VideoFilter
	{
		public MAN(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.I, A.ZWM.YD)
		{
		}
		
		public A.FWM Properties
		{
			get
			{
				return A.KHN.I(this.ComObject);
			}
		}
		
		public A.IDibBitmap GetTitle()
		{
			A.FWM properties = this.Properties;
			A.IDibBitmap title = properties.I();
			System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			return title;
		}
	}
}
