/*
 * Exposes a COM-visible media converter that collects its settings (input file, conversion and
 * output options, crop, trim range, watermark, capture tasks) and runs them through a
 * MediaConverterCore created fresh for each conversion. Convert disposes any previous core before
 * building the next one, so Suspend, Resume, Cancel and the Core property used by OutputOptions
 * and TrimRange act on the latest run. Progress from the core reaches the client callback through
 * the nested ProgressRelay, which throttles the updates and turns a client reply into a
 * cancellation.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Multimedia.Converter
{
	/// <summary>
	/// Represents a remote media converter.
	/// </summary>
	[Guid("BC563F1F-364E-42EE-A121-A3B14A849B57")]
	[ProgId("Syromex.Multimedia.RemoteMediaConverter2")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public partial class RemoteMediaConverter :
		DisposableObject,
		IRemoteMediaConverter,
		IRemoteMediaConverter2
	{
		/// <summary>
		/// The generic COM failure HRESULT E_FAIL, returned by Suspend, Resume and Cancel when no
		/// core exists.
		/// </summary>
		private const int ReturnValueOfNotSupported = unchecked((int)0x80004005);

		String _InputFile;
		ConvertOptions TheConvertOptions;
		MediaConverterCore TheConverter;
		ThumbnailManager TheThumbnails;
		OutputOptions TheOutput;
		SizeRectangle TheCrop;
		TrimRange TheTrim;
		CaptureTaskList TheCaptureTasks;
		RemoteMediaConverter.ProgressRelay TheProgressRelay;
		MediaMetadata TheMetadata;
		Watermark TheWatermark;
		PictureManager ThePicture;

		/// <summary>
		/// Initializes a new instance of the <strong>RemoteMediaConverter</strong> class.
		/// </summary>
		public RemoteMediaConverter()
		{
			base.State = States.Initialized;
			this.TheOutput = new OutputOptions(this);
			SizeRectangle initialCrop = default(SizeRectangle);
			SizeRectangleHelper.Initialize(ref initialCrop);
			this.TheCrop = initialCrop;
			this.TheTrim = new TrimRange(this);
			this.TheCaptureTasks = new CaptureTaskList(this);
			this.TheMetadata = new MediaMetadata();
			this.TheThumbnails = new ThumbnailManager();
			this.TheProgressRelay = new RemoteMediaConverter.ProgressRelay(this.TheThumbnails);
			this.TheWatermark = new Watermark(this);
			this.ThePicture = new PictureManager(this);
		}

		/// <inheritdoc/>
		protected override void Dispose(bool bDisposing)
		{
			// The callback is cleared first, so no notification reaches the client while the core
			// and the other members are torn down.
			if (this.TheProgressRelay != null)
			{
				this.TheProgressRelay.ClearCallback();
			}
			
			// Release private resources.
			this.DisposeMediaConverter();

			// Release references.
			BaseObject.FreeComObject(this.TheConvertOptions);
			this.TheConvertOptions = null;
			this.TheMetadata.Dispose();

			if (this.TheThumbnails != null)
			{
				this.TheThumbnails.Dispose();
			}

			foreach (CaptureTask captureTask in this.TheCaptureTasks)
			{
				captureTask.Dispose();
			}

			// Release managed resources.
			base.Dispose(bDisposing);
		}

		/// <summary>
		/// Registers this class for single-use activation.
		/// </summary>
		public static bool Register()
		{
			var me = System.Reflection.MethodBase.GetCurrentMethod();
			var myType = me.DeclaringType;
			
			return DisposableObject.Register(myType, RegistrationConnectionType.SingleUse);
		}
		
		/// <inheritdoc/>
		public String InputFile
		{
			get
			{
				return this._InputFile;
			}
			set
			{
				this._InputFile = value;
			}
		}
		
		/// <inheritdoc/>
		public ConvertOptions ConvertOptions
		{
			get
			{
				return this.TheConvertOptions;
			}
			set
			{
				this.TheConvertOptions = value;
			}
		}
		
		/// <inheritdoc/>
		public IOutputOptions Output
		{
			get
			{
				return this.TheOutput;
			}
		}
		
		/// <inheritdoc/>
		public SizeRectangle Crop
		{
			get
			{
				return this.TheCrop;
			}
			set
			{
				this.TheCrop = value;
			}
		}
		
		/// <inheritdoc/>
		public ITrimRange Trim
		{
			get
			{
				return this.TheTrim;
			}
		}
		
		/// <inheritdoc/>
		public ICaptureTaskList CaptureTasks
		{
			get
			{
				return this.TheCaptureTasks;
			}
		}
		
		/// <inheritdoc/>
		public IConvertCallback Callback
		{
			get
			{
				return this.TheProgressRelay.Callback;
			}
			set
			{
				this.TheProgressRelay.Callback = value;
			}
		}
		
		/// <inheritdoc/>
		public IMediaMetadata Metadata
		{
			get
			{
				return this.TheMetadata;
			}
		}
		
		/// <inheritdoc/>
		public IWatermark Watermark
		{
			get
			{
				return this.TheWatermark;
			}
		}

		private void DisposeMediaConverter()
		{
			MediaConverterCore converter = this.TheConverter;

			if (converter != null)
			{
				((ICoreObject)converter).Dispose();
				this.TheConverter = null;
			}
		}

		/// <summary>
		/// Any previous core is released before a new one is built, and the thumbnails are reset
		/// before each run. The Convert overload that takes a size is used only when the crop
		/// height is positive, and the width is then passed as stored.
		/// </summary>
		private int StartConversion(object state)
		{
			this.DisposeMediaConverter();
			this.CreateMediaConverter();
			this.TheThumbnails.Reset();

			if (this.TheCrop.Height > 0d)
			{
				return this.TheConverter.Convert(this.TheCrop.Width, this.TheCrop.Height);
			}

			return this.TheConverter.Convert();
		}

		/// <inheritdoc/>
		public int Convert()
		{
			return this.StartConversion(null);
		}

		/// <inheritdoc/>
		public int Suspend()
		{
			if (this.TheConverter != null)
			{
				return this.TheConverter.Suspend();
			}

			return RemoteMediaConverter.ReturnValueOfNotSupported;
		}

		/// <inheritdoc/>
		public int Resume()
		{
			if (this.TheConverter != null)
			{
				return this.TheConverter.Resume();
			}

			return RemoteMediaConverter.ReturnValueOfNotSupported;
		}

		/// <inheritdoc/>
		public int Cancel()
		{
			if (this.TheConverter != null)
			{
				return this.TheConverter.Cancel();
			}

			return RemoteMediaConverter.ReturnValueOfNotSupported;
		}

		/// <inheritdoc/>
		public Size VideoSize
		{
			get
			{
				return new Size(this.TheOutput.Video.Width, this.TheOutput.Video.Height);
			}
		}

		/// <summary>
		/// Null before the first Convert and after Dispose; in that case
		/// OutputOptions.EstimatedSize returns 0 and TrimRange returns 0 or an empty string.
		/// </summary>
		internal MediaConverterCore Core
		{
			get
			{
				return this.TheConverter;
			}
		}
		
		/// <inheritdoc/>
		public IThumbnailManager Thumbnails
		{
			get
			{
				return this.TheThumbnails;
			}
		}
		
		/// <inheritdoc/>
		public IPictureManager Picture
		{
			get
			{
				return this.ThePicture;
			}
		}

		/// <summary>
		/// Forwards the core's progress events to the client callback, passing TaskId back with
		/// every notification.
		/// </summary>
		private class ProgressRelay
		{
			public IConvertCallback Callback;

			public bool IsFinished;

			private ThumbnailManager thumbnails;

			/// <summary>
			/// Environment.TickCount, in milliseconds, at the last forwarded progress; used
			/// together with lastProgress to throttle notifications.
			/// </summary>
			private int lastTickCount;

			private int lastProgress;

			internal int TaskId;

			public ProgressRelay(ThumbnailManager thumbnails)
			{
				this.thumbnails = thumbnails;
			}

			public void ClearCallback()
			{
				this.Callback = null;
			}

			public void OnProgress(object sender, ConvertProgressEventArgs e)
			{
				if (this.Callback != null)
				{
					// Thumbnail updates are held while the client is notified and released in
					// finally, even when the callback throws.
					this.thumbnails.BeginUpdate();

					try
					{
						int result = 0;
						int progress = e.Progress;

						switch (e.Stage)
						{
							case ConvertStage.SecondPass:
								// Second-pass progress is shifted by 100, so a two-pass run
								// reports 0 to 200; for example, 30% of the second pass is sent as
								// 130.
								progress = 100 + e.Progress;
								goto case ConvertStage.Progress;
							case ConvertStage.Progress:
								int tickCount = Environment.TickCount;

								// Forwards when progress has not gone backward, or when more than
								// 200 ms have passed since the last forward; the int subtraction
								// stays correct when TickCount wraps around.
								if (progress >= this.lastProgress || tickCount - this.lastTickCount > 200)
								{
									result = this.Callback.Notify(e.Stage, progress, this.TaskId);
									this.lastProgress = progress;
									this.lastTickCount = tickCount;
								}
								break;
							case ConvertStage.Failed:
							case ConvertStage.Canceled:
							case ConvertStage.Stopped:
								// Terminal stages repeat the last forwarded progress and mark the
								// relay finished; Completed always reports 100.
								result = this.Callback.Notify(e.Stage, this.lastProgress, this.TaskId);
								this.IsFinished = true;
								break;
							case ConvertStage.Completed:
								result = this.Callback.Notify(e.Stage, 100, this.TaskId);
								this.IsFinished = true;
								break;
						}

						// A reply of 1 from the callback asks the core to cancel, through
						// e.Cancel.
						if (result == 1)
						{
							e.Cancel = true;
						}
					}
					catch (COMException)
					{
						// A COM failure while calling the client cancels the run and drops the
						// callback, so later events are ignored.
						e.Cancel = true;
						this.IsFinished = true;
						this.Callback = null;
					}
					finally
					{
						this.thumbnails.EndUpdate();
					}
				}
			}
		}
	}
}
