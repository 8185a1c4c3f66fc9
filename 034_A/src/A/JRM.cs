/*
 * Describes a watermark image to draw over the video, with alignment, bounds, opacity and a time
 * window. dm reports whether there is anything visible to draw. Disposal frees two unmanaged
 * buffers held as CoTaskMem pointers.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace A
{
	public class JRM : DisposableBase, IWatermark
	{
		/// <summary>
		/// Bounds starts from a RECTF that CTM.I fills in, rather than from an all-zero rectangle.
		/// </summary>
		public JRM()
		{
			RECTF bounds = default(RECTF);
			CTM.I(ref bounds);
			this.Bounds = bounds;
		}
		protected override void GB(bool I)
		{
			this.FreeBuffers();
			base.GB(I);
		}
		/// <summary>
		/// Each buffer is released with FreeCoTaskMem and its field reset to IntPtr.Zero, so the
		/// field no longer refers to the freed block.
		/// </summary>
		private void FreeBuffers()
		{
			if (CSM.I(this.firstBuffer, IntPtr.Zero))
			{
				Marshal.FreeCoTaskMem(this.firstBuffer);
				this.firstBuffer = System.IntPtr.Zero;
			}
			if (CSM.I(this.secondBuffer, System.IntPtr.Zero))
			{
				Marshal.FreeCoTaskMem(this.secondBuffer);
				this.secondBuffer = IntPtr.Zero;
			}
		}
		/// <summary>
		/// True only when an image exists with positive width and height and Opacity is above 0. A
		/// 100×50 image with Opacity 0 gives false, and with Opacity 1 gives true.
		/// </summary>
		public bool dm()
		{
			bool result;
			if (Image != null && Image.Width > 0 && Image.Height > 0)
			{
				result = (Opacity > 0);
			}
			else
			{
				result = false;
			}
			return result;
		}
		public IManagedBitmapData Image
		{
			get
			{
				return this.image;
			}
			set
			{
				this.image = value;
			}
		}
		public WatermarkAlign Align
		{
			get
			{
				return this.align;
			}
			set
			{
				this.align = value;
			}
		}
		public RECTF Bounds
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}
		/// <summary>
		/// Only the sign matters to dm; values up to 0 mark the watermark as not drawable.
		/// </summary>
		public int Opacity
		{
			get
			{
				return this.opacity;
			}
			set
			{
				this.opacity = value;
			}
		}
		/// <summary>
		/// StartTime and Duration are stored as given, with no check that either is non-negative.
		/// </summary>
		public long StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{
				this.startTime = value;
			}
		}
		public long Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}
		private IntPtr firstBuffer;
		private IntPtr secondBuffer;
		private IManagedBitmapData image;
		private WatermarkAlign align;
		private RECTF bounds;
		private int opacity;
		private long startTime;
		private long duration;
	}
}
