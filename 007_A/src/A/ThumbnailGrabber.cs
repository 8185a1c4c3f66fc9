/*
 * Picks a representative video frame from a media file and returns it as a bitmap no larger than a
 * given size. A constructor opens the file as a CZM. GetThumbnail then seeks through the video
 * stream, converts frames to 24-bit bitmaps, and scores each one by how many distinct luma levels
 * it shows, so flat or near-uniform frames are passed over. The highest-scoring frame is shrunk by
 * ScaleToFit, and the other candidates are disposed. The grabber owns the media file and releases
 * it in GB when disposing.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	
	public class ThumbnailGrabber : DisposableBase
	{
		/// <summary>
		/// Stays null if opening failed in a constructor; every public method checks it before use.
		/// </summary>
		private CZM mediaFile;
		
		private Size maxSize;
		
		/// <summary>
		/// Any exception while opening is traced and swallowed, leaving mediaFile null so that
		/// GetThumbnail returns null instead of throwing.
		/// </summary>
		public ThumbnailGrabber(string fileName, Size maxSize, DecodeModel options, StreamSelection first, StreamSelection second)
		{
			this.maxSize = maxSize;
			try
			{
				this.mediaFile = new CZM(fileName, RCN.I, first, second, options);
			}
			catch (Exception ex)
			{
				Trace.Write(ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
		}
		
		/// <summary>
		/// Same as the first constructor, but reads the file through the given store; opening
		/// failures are traced and swallowed in the same way.
		/// </summary>
		public ThumbnailGrabber(string fileName, IEngineFileProvider store, Size maxSize, DecodeModel options, StreamSelection first, StreamSelection second)
		{
			this.maxSize = maxSize;
			try
			{
				this.mediaFile = new CZM(fileName, store, RCN.I, first, second, options);
			}
			catch (Exception ex)
			{
				Trace.Write(ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
		}
		
		/// <summary>
		/// Chains to the first constructor, passing null as the first selection and OFN.I as the
		/// second.
		/// </summary>
		public ThumbnailGrabber(string fileName, Size maxSize, DecodeModel options) : this(fileName, maxSize, options, null, OFN.I)
		{
		}
		
		/// <summary>
		/// The media file is disposed only on an explicit dispose, not during finalization; the
		/// base class then finishes.
		/// </summary>
		protected override void GB(bool disposing)
		{
			if (disposing)
			{
				if (this.mediaFile != null)
				{
					this.mediaFile.Dispose();
					this.mediaFile = LIN.I;
				}
			}
			base.GB(disposing);
		}
		
		public Bitmap GetThumbnail()
		{
			double position = 0.0;
			return this.GetThumbnail(ref position);
		}
		
		/// <summary>
		/// position is both input and output: 0 asks for an automatic start, and on return it holds
		/// the last position the stream reached.
		/// </summary>
		public Bitmap GetThumbnail(ref double position)
		{
			if (this.mediaFile == null)
			{
				return null;
			}
			Bitmap bitmap = IIN.I;
			// Up to six candidate frames are gathered; the sorted list is keyed by score, so its
			// last entry is the best frame.
			int frameCount = 6;
			SortedList<int, Bitmap> sortedList = new SortedList<int, Bitmap>(frameCount);
			try
			{
				IDecodedStream reader = this.mediaFile.VideoStream;
				if (reader != null)
				{
					double duration = reader.GetInfo().GetLength();
					// With no start given, longer streams start a little in: a duration of 20
					// starts at 0.5, a duration of 8 starts at 0.1, and durations of 5 or less
					// start at 0.
					if (position == 0.0)
					{
						if (duration > 10.0)
						{
							position = 0.5;
						}
						else
						{
							if (duration > 5.0)
							{
								position = 0.1;
							}
						}
					}
					// Frames are spaced 4 apart unless six such steps would exceed the duration;
					// for example, a duration of 12 gives a step of 12 / 6 = 2.
					double step = 4.0;
					if (duration < (double)frameCount * step)
					{
						step = duration / (double)frameCount;
					}
					// The penalty grows by 15 for each accepted frame, so a later frame must show
					// more distinct levels to outrank an earlier one.
					int penalty = 0;
					position = reader.Seek(position, true);
					for (int i = 0; i < frameCount; i++)
					{
						// The current sample is copied from unmanaged memory into a managed
						// DecodedSample, using its type handle.
						nint samplePointer = SampleReader.CurrentSample(reader);
						DecodedSample sample = KIN.I(Marshal.PtrToStructure(samplePointer, Type.GetTypeFromHandle(JIN.I())));
						if (sample != null)
						{
							int colorCount;
							bitmap = this.FromSample(sample, out colorCount);
							// A null bitmap means the frame was rejected; the code seeks a third
							// of a step ahead and stops if that seek moved 0.5 or less.
							if (bitmap == null)
							{
								double target = position + step / 3.0;
								double reached = reader.Seek(target, true);
								if (Math.Abs(reached - position) <= 0.5)
								{
									break;
								}
								position = reached;
							}
							else
							{
								colorCount -= penalty;
								// A frame whose score equals an existing key is not added, so the
								// first frame with that score is kept.
								if (!sortedList.ContainsKey(colorCount))
								{
									sortedList.Add(colorCount, bitmap);
								}
								if (sortedList.Count >= frameCount)
								{
									break;
								}
								double nextTarget = position + step;
								double nextReached = reader.Seek(nextTarget, true);
								// A seek that advances less than 0.5 ends the search, which keeps
								// the loop from revisiting the same frame.
								if (Math.Abs(nextReached - position) < 0.5)
								{
									break;
								}
								position = nextReached;
								penalty += 15;
							}
						}
						else
						{
							break;
						}
					}
					// The stream wrapper is fetched anew on each call and released here once
					// sampling is done.
					Marshal.ReleaseComObject(reader);
				}
				if (sortedList.Count > 0)
				{
					bitmap = sortedList.Values[sortedList.Count - 1];
				}
				if (bitmap != null)
				{
					// ScaleToFit may dispose the chosen bitmap and return a new one; either way,
					// every list entry other than the returned bitmap is disposed.
					bitmap = this.ScaleToFit(bitmap);
					foreach (Bitmap candidate in sortedList.Values)
					{
						if (candidate != bitmap)
						{
							candidate.Dispose();
						}
					}
				}
				return bitmap;
			}
			catch (Exception ex)
			{
				// Any failure during sampling is traced, and the call returns IIN.I instead of
				// throwing.
				Trace.WriteLine(ex.Message);
				Trace.WriteLine(ex.StackTrace);
				return IIN.I;
			}
		}
		
		/// <summary>
		/// Only ever shrinks, keeping the aspect ratio by applying the smaller of the two ratios: a
		/// 640x360 source with maxSize 160x120 gets scale min(0.25, 0.333) = 0.25 and becomes
		/// 160x90. The source is disposed once it is replaced; a bitmap already within bounds is
		/// returned as is.
		/// </summary>
		private Bitmap ScaleToFit(Bitmap source)
		{
			if (source.Width > this.maxSize.Width || source.Height > this.maxSize.Height)
			{
				Size size = source.Size;
				Rectangle destRect = Rectangle.Empty;
				float scale = Math.Min((float)this.maxSize.Width / (float)size.Width, (float)this.maxSize.Height / (float)size.Height);
				destRect.Width = (int)((float)size.Width * scale);
				destRect.Height = (int)((float)size.Height * scale);
				destRect.X = 0;
				destRect.Y = 0;
				Bitmap bitmap = new Bitmap(destRect.Width, destRect.Height);
				Graphics graphics = Graphics.FromImage(bitmap);
				graphics.Clear(Color.Black);
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(source, destRect);
				graphics.Dispose();
				source.Dispose();
				return bitmap;
			}
			return source;
		}
		
		/// <summary>
		/// Grabs the single frame at position, with no scoring or retries. colorCount reports the
		/// luma-level count, and the result is null when the frame has too few levels or is not a
		/// usable video sample.
		/// </summary>
		public Bitmap GetThumbnail(double position, out int colorCount)
		{
			colorCount = 0;
			if (this.mediaFile == null)
			{
				return null;
			}
			Bitmap bitmap = IIN.I;
			IDecodedStream reader = this.mediaFile.VideoStream;
			if (reader != null)
			{
				double reached = reader.Seek(position, true);
				nint samplePointer = SampleReader.CurrentSample(reader);
				DecodedSample sample = KIN.I(Marshal.PtrToStructure(samplePointer, Type.GetTypeFromHandle(JIN.I())));
				if (sample != null)
				{
					bitmap = this.FromSample(sample, out colorCount);
				}
				Marshal.ReleaseComObject(reader);
			}
			return bitmap;
		}
		
		/// <summary>
		/// Counts how many of the 256 luma values each occur in more than width*height/8000 bytes
		/// of the Y plane; for example, 640x480 gives a threshold of 307200 / 8000 = 38. Only
		/// frames with at least 60 such levels are converted, which rejects blank or near-uniform
		/// frames.
		/// </summary>
		private unsafe Bitmap FromSample(DecodedSample sample, out int colorCount)
		{
			colorCount = 0;
			Bitmap result;
			if (sample.StreamType == MediaStreamType.Video && sample.iq.I.I == FDN.Z)
			{
				YuvFrame frame = sample.iq.I.ih;
				int[] histogram = DIN.I(256);
				byte* ptr = (byte*)FFN.I(frame.Y);
				// Each row is walked for YStride bytes, so any row padding beyond Width is also
				// counted in the histogram.
				for (int row = 0; row < frame.Height; row++)
				{
					for (int i = 0; i < frame.YStride; i++)
					{
						histogram[*ptr]++;
						ptr++;
					}
				}
				int threshold = frame.Width * frame.Height / 8000;
				for (int i = 0; i < 256; i++)
				{
					if (histogram[i] > threshold)
					{
						colorCount++;
					}
				}
				if (colorCount >= 60)
				{
					result = this.FromFrame(frame);
					return result;
				}
			}
			result = null;
			return result;
		}
		
		/// <summary>
		/// Converts the Y, U and V planes directly into the locked pixel buffer of a new 24-bit
		/// bitmap; frames whose Format is not DDN.AB return IIN.I unchanged.
		/// </summary>
		private unsafe Bitmap FromFrame(YuvFrame frame)
		{
			Bitmap bitmap = IIN.I;
			if (frame.Format == DDN.AB)
			{
				int width = frame.Width;
				int height = frame.Height;
				bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
				BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
				bool flag = false;
				try
				{
					YuvConverter.ToBgr24((byte*)FFN.I(frame.Y), frame.YStride, (byte*)FFN.I(frame.U), (byte*)FFN.I(frame.V), frame.UVStride, (byte*)FFN.I(bitmapData.Scan0), width, height, bitmapData.Stride);
					flag = true;
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
					Trace.WriteLine(ex.StackTrace);
				}
				finally
				{
					// Unlocking in finally keeps the bitmap usable even if the conversion threw.
					bitmap.UnlockBits(bitmapData);
				}
				// A failed conversion disposes the partly written bitmap.
				if (!flag)
				{
					bitmap.Dispose();
					bitmap = IIN.I;
				}
			}
			return bitmap;
		}
		
		/// <summary>
		/// Exposes the opened file, or null if opening failed.
		/// </summary>
		public CZM MediaFile
		{
			get
			{
				return this.mediaFile;
			}
		}
	}
}
