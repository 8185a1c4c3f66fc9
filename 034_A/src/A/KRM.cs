/*
 * Grabs preview frames from a video stream for display while a conversion runs. A producer calls
 * GC() when a frame is available and HC() to withdraw it. GetImage waits briefly for that signal
 * and then reads the frame through the MAN grabber. readyLock and the volatile reading flag keep
 * HC from clearing the ready state while a read is in progress.
 */
using System;
using System.Threading;

namespace A
{
	public class KRM : DisposableBase, IConverterPreview
	{
		public KRM()
		{
		}
		protected override void GB(bool I)
		{
			if (this.grabber != null)
			{
				this.grabber.Dispose();
				this.grabber = null;
			}
			base.GB(I);
		}
		/// <summary>
		/// Signals that a frame can be read; set without the lock, since a single volatile write is
		/// enough for GetImage's polling loop.
		/// </summary>
		public void GC()
		{
			this.frameReady = true;
		}
		/// <summary>
		/// Spins until any in-progress read ends, then clears the ready flag under the same lock
		/// GetImage uses to claim a read. After HC returns, no new read can start until GC is
		/// called again.
		/// </summary>
		public void HC()
		{
			lock (this.readyLock)
			{
				while (this.reading)
				{
					Thread.Sleep(1);
				}
				this.frameReady = false;
			}
		}
		/// <summary>
		/// Replaces the grabber, disposing any previous one first so only one MAN wraps a stream at
		/// a time.
		/// </summary>
		public void GC(IVideoStreamSource I)
		{
			if (this.grabber != null)
			{
				this.grabber.Dispose();
			}
			this.grabber = new MAN(I);
		}
		public void IC()
		{
			if (this.grabber != null)
			{
				this.grabber.GC();
			}
		}
		/// <summary>
		/// Returns null when there is no grabber or no frame is signalled within about 100 ms; the
		/// tick subtraction stays correct across TickCount wraparound. Re-checking frameReady under
		/// the lock and setting reading there stops HC from clearing it mid-read. Positive width
		/// and height go through CreateImage, otherwise the frame is converted directly. Frames
		/// with zero width or height give null.
		/// </summary>
		public IManagedBitmapData GetImage(int width, int height)
		{
			IManagedBitmapData image = null;
			if (this.grabber == null)
			{
				return image;
			}
			int tickCount = Environment.TickCount;
			while (!this.frameReady)
			{
				Thread.Sleep(1);
				int tickCount2 = Environment.TickCount;
				if (tickCount2 - tickCount > 100)
				{
					return image;
				}
			}
			bool read;
			lock (this.readyLock)
			{
				read = this.frameReady;
				if (read)
				{
					this.reading = true;
				}
			}
			if (read)
			{
				try
				{
					IDibBitmap frame = this.grabber.GC();
					if (frame != null)
					{
						if (frame.GetWidth() > 0)
						{
							if (frame.GetHeight() > 0)
							{
								if (width > 0 && height > 0)
								{
									image = this.CreateImage(frame, width, height);
								}
								else
								{
									image = ManagedBitmapData.FromDibBitmap(frame);
								}
							}
						}
					}
				}
				finally
				{
					// Cleared in finally so an exception during conversion cannot leave HC
					// spinning forever.
					this.reading = false;
				}
			}
			return image;
		}
		/// <summary>
		/// Converts the DIB frame into managed bitmap data.
		/// </summary>
		private IManagedBitmapData CreateImage(IDibBitmap I, int Z, int AB)
		{
			ManagedBitmapData image = ManagedBitmapData.FromDibBitmap(I);
			return image;
		}
		public IVideoStreamSource GC
		{
			get
			{
				return this.grabber;
			}
		}
		private MAN grabber;
		/// <summary>
		/// Both flags are volatile because they are polled in sleep loops on different threads
		/// without always holding the lock.
		/// </summary>
		private volatile bool frameReady;
		private volatile bool reading;
		private readonly object readyLock = new object();
	}
}
