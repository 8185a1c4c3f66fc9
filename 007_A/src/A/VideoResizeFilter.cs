/*
 * Exposes three scaler settings of a native video filter: output size, interpolation mode and zoom
 * mode. Each accessor takes a fresh wrapper from Properties, makes one call and releases it before
 * returning.
 */
namespace A
{
	public class VideoResizeFilter : VideoFilter
	{
		public VideoResizeFilter(IVideoStreamSource vFfilter) : 
				base(vFfilter, A.ZWM.OB, A.ZWM.KD)
		{
		}
		
		public A.IVideoScaler Properties
		{
			get
			{
				return A.FHN.I(this.ComObject);
			}
		}
		public System.Drawing.Size OutputSize
		{
			get
			{
				int width;
				int height;
				A.IVideoScaler properties = this.Properties;
				// Width and height arrive as two separate out values and are joined here into one
				// System.Drawing.Size.
				properties.GetOutputSize(out width, out height);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return new System.Drawing.Size(width, height);
			}
			set
			{
				A.IVideoScaler properties = this.Properties;
				// The Size is split back into width and height. Zero or negative values are passed
				// to the native filter unchanged.
				properties.SetOutputSize(value.Width, value.Height);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
		
		public A.VideoInterpolationMode OutputScaling
		{
			get
			{
				A.IVideoScaler properties = this.Properties;
				A.VideoInterpolationMode outputScaling = properties.GetInterpolationMode();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return outputScaling;
			}
			set
			{
				A.IVideoScaler properties = this.Properties;
				properties.SetInterpolationMode(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
		
		public A.VideoZoomMode OutputMode
		{
			get
			{
				A.IVideoScaler properties = this.Properties;
				A.VideoZoomMode tmpProp = properties.GetZoomMode();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				return tmpProp;
			}
			set
			{
				A.IVideoScaler properties = this.Properties;
				properties.SetZoomMode(value);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
			}
		}
	}
}
