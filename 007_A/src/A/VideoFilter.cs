/*
 * The video counterpart of the audio filter base. It creates one native filter from two GUIDs and
 * feeds it the VideoStream of the upstream IVideoStreamSource. Attach runs lazily on the first
 * VideoStream read, and again at once when Source changes after a successful attach. Until
 * attaching succeeds the filter has no input and VideoStream returns null.
 */
namespace A
{
	using System;
	
	
	public class VideoFilter : DisposableBase, IVideoStreamSource
	{
		private IVideoStreamSource vFfilter;
		
		protected nint rawFFilterObject;
		
		protected bool m_HaveCalledSetFFilter;
		
		public VideoFilter(IVideoStreamSource vFfilter, System.Guid iidPropertyKey, System.Guid iidPropertyType)
		{
			this.vFfilter = vFfilter;
			int hr = A.GWM.I(iidPropertyKey, null, 0, iidPropertyType, out rawFFilterObject);
			if ((hr != 0))
			{
				throw new A.EngineCreateException(XEN.I(5917), hr);
			}
		}
		
		protected override void GB(bool disposing)
		{
			if (disposing)
			{
				nint tempRawPointer = this.rawFFilterObject;
				if (A.CFN.I(tempRawPointer, System.IntPtr.Zero))
				{
					this.rawFFilterObject = System.IntPtr.Zero;
					System.Runtime.InteropServices.Marshal.Release(tempRawPointer);
				}
			}
			base.GB(disposing);
		}
		
		public object ComObject
		{
			get
			{
				return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(this.rawFFilterObject);
			}
		}
		
		protected bool Attach()
		{
			if ((this.m_HaveCalledSetFFilter == false))
			{
				if (A.CFN.I(this.rawFFilterObject, System.IntPtr.Zero))
				{
					IDecodedStream mediaItem = null;
					if ((this.vFfilter != null))
					{
						mediaItem = this.vFfilter.VideoStream;
					}
					System.Object setFFilterProperty = this.ComObject;
					IVideoFilterInput setFFilterInterface = A.EHN.I(setFFilterProperty);
					if ((setFFilterInterface != null))
					{
						// Only the presence of the input interface decides the flag; the returned
						// hr does not.
						int hr = setFFilterInterface.SetInput(mediaItem);
						this.m_HaveCalledSetFFilter = true;
					}
					if ((mediaItem != null))
					{
						System.Runtime.InteropServices.Marshal.ReleaseComObject(mediaItem);
					}
					System.Runtime.InteropServices.Marshal.ReleaseComObject(setFFilterProperty);
				}
			}
			return this.m_HaveCalledSetFFilter;
		}
		
		public IVideoStreamSource Source
		{
			get
			{
				return this.vFfilter;
			}
			set
			{
				// A change of source leaves an unattached filter alone, since its next VideoStream
				// read attaches it anyway.
				if ((value != this.vFfilter))
				{
					this.vFfilter = value;
					if ((this.m_HaveCalledSetFFilter == true))
					{
						this.m_HaveCalledSetFFilter = false;
						bool set = this.Attach();
					}
				}
			}
		}
		public IDecodedStream VideoStream
		{
			get
			{
				if (this.Attach())
				{
					// Starts from A.RGN.I and keeps that value when the output interface is
					// missing, so the caller gets it back instead of null.
					IDecodedStream tmp = A.RGN.I;
					System.Object tmpRetrieveProperty = this.ComObject;
					IVideoFilterOutput tmpRetrieveInterface = A.DHN.I(tmpRetrieveProperty);
					if ((tmpRetrieveInterface != null))
					{
						tmp = tmpRetrieveInterface.GetOutput();
					}
					System.Runtime.InteropServices.Marshal.ReleaseComObject(tmpRetrieveProperty);
					return tmp;
				}
				return null;
			}
		}
	}
}
