/*
 * Reads and writes one rectangle on a native video filter, converting between the native RECT and
 * a System.Drawing.Rectangle. Each access takes one wrapper and releases it before returning.
 */
namespace A
{
	public class VideoBorderFilter : VideoFilter
	{
		public VideoBorderFilter(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.MB, A.ZWM.GD)
		{
		}
		
		public A.IBorderProperties Properties
		{
			get
			{
				return A.IHN.I(this.ComObject);
			}
		}
		
		/// <summary>
		/// The native RECT rectangle is converted to a System.Drawing.Rectangle on each access.
		/// </summary>
		public System.Drawing.Rectangle Borders
		{
			get
			{
				A.IBorderProperties properties = this.Properties;
				A.RECT rectangle = properties.GetBorders();
				System.Drawing.Rectangle result = rectangle.ToRectangle();
				// The conversion is done before the wrapper is released, so the returned value no
				// longer depends on it.
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return result;
			}
			set
			{
				A.IBorderProperties properties = this.Properties;
				A.RECT rectangle = new A.RECT(value);
				properties.SetBorders(rectangle);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
