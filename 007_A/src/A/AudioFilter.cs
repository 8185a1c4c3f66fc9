/*
 * Creates one native filter object from two GUIDs and links it into a chain of audio sources.
 * Nothing is linked at construction. The first AudioStream read runs Attach, which pulls the
 * upstream source's stream, hands it to this filter as input and sets m_HaveCalledSetFFilter.
 * Changing Source after a successful attach runs Attach again at once. Each COM wrapper taken
 * through ComObject is released inside the member that took it, and the raw pointer is released
 * when the object is disposed with disposing true.
 */
namespace A
{
	using System;
	
	
	/// <summary>
	/// Base for audio chain property objects, the counterpart of VideoFilter for IAudioStreamSource sources. It attaches
	/// to the source media item on first use.
	/// </summary>
	public class AudioFilter : DisposableBase, IAudioStreamSource
	{
		/// <summary>
		/// Upstream source. It may be null, in which case Attach hands the filter a null input.
		/// </summary>
		private IAudioStreamSource _FilterGraph;
		
		protected nint rawFFilterObject;
		
		protected bool m_HaveCalledSetFFilter;
		
		public AudioFilter(IAudioStreamSource _FilterGraph, System.Guid iidPropertyKey, System.Guid iidPropertyType)
		{
			this._FilterGraph = _FilterGraph;
			// Any nonzero hr, positive values included, is treated as failure and makes
			// construction throw.
			int hr = A.GWM.I(iidPropertyKey, null, 0, iidPropertyType, out rawFFilterObject);
			if ((hr != 0))
			{
				throw new A.EngineCreateException(XEN.I(5917), hr);
			}
		}
		
		public object ComObject
		{
			get
			{
				return System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(this.rawFFilterObject);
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
		
		protected bool Attach()
		{
			if ((this.m_HaveCalledSetFFilter == false))
			{
				if (A.CFN.I(this.rawFFilterObject, System.IntPtr.Zero))
				{
					IDecodedStream mediaItem = null;
					if ((this._FilterGraph != null))
					{
						mediaItem = this._FilterGraph.AudioStream;
					}
					System.Object setFFilterProperty = this.ComObject;
					IAudioFilterInput setFFilterInterface = A.MHN.I(setFFilterProperty);
					if ((setFFilterInterface != null))
					{
						int hr = setFFilterInterface.SetInput(mediaItem);
						// The flag is set only when the input interface was found, whatever hr the
						// call returns. A filter without that interface is tried again on every
						// later AudioStream read.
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
		
		public IAudioStreamSource Source
		{
			get
			{
				return this._FilterGraph;
			}
			set
			{
				if ((value != this._FilterGraph))
				{
					this._FilterGraph = value;
					if ((this.m_HaveCalledSetFFilter == true))
					{
						this.m_HaveCalledSetFFilter = false;
						this.Attach();
					}
				}
			}
		}
		/// <summary>
		/// MediaTranscoder chains these objects by passing each one to the next as its source, so a read here
		/// may attach the whole chain below it.
		/// </summary>
		public IDecodedStream AudioStream
		{
			get
			{
				if (this.Attach())
				{
					IDecodedStream tmp = A.RGN.I;
					System.Object tmpRetrieveProperty = this.ComObject;
					IAudioFilterOutput tmpRetrieveInterface = A.LHN.I(tmpRetrieveProperty);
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
