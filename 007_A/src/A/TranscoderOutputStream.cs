/*
 * Wraps one native output stream of a MediaTranscoder together with a local IsCurrent flag that
 * only this object sees. Disposing it drops the native wrapper for good.
 */
namespace A
{
	using System;
	
	
	public class TranscoderOutputStream : A.DisposableBase
	{
		private MediaTranscoder Ffilter;
		
		private ITranscoderOutputStream streamProperties;
		
		private bool isCurrent;
		
		internal TranscoderOutputStream(MediaTranscoder Ffilter, ITranscoderOutputStream streamProperties)
		{
			this.Ffilter = Ffilter;
			this.streamProperties = streamProperties;
		}
		
		protected override void GB(bool disposing)
		{
			ITranscoderOutputStream mediaStreamObject = this.streamProperties;
			if ((mediaStreamObject != null))
			{
				// The field is cleared before the final release, so a second disposal finds null
				// and does nothing. After that, Format, NativeStream and Crop throw
				// NullReferenceException.
				this.streamProperties = null;
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(mediaStreamObject);
			}
			base.GB(disposing);
		}
		
		public MediaTranscoder Owner
		{
			get
			{
				return this.Ffilter;
			}
		}
		public System.IntPtr Format
		{
			get
			{
				return this.streamProperties.AB();
			}
		}
		public System.IntPtr NativeStream
		{
			get
			{
				return this.streamProperties.I();
			}
		}
		public A.RECT Crop
		{
			get
			{
				return this.streamProperties.Z();
			}
		}
		public bool IsCurrent
		{
			get
			{
				return this.isCurrent;
			}
			set
			{
				this.isCurrent = value;
			}
		}
	}
}
