/*
 * Drives one native transcoding job and reports on it through .NET events. Open or SetSource
 * builds an audio chain on the audio source: an AudioPriorityFilter, then an AudioResampler, then
 * a RAN range filter. It connects the chain's output and the video source's stream to the native
 * object and records their length and formats. Locate starts the job over the range held in
 * startTime, totalTime and the trim fields. Pause, Resume and Stop move the job between states,
 * and every change of Status raises StatusChanged. Native notifications arrive through OnNotify,
 * which turns them into ProgressChanged and Completed.
 */
namespace A
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Collections;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	
	
	public class MediaTranscoder : A.DisposableBase
	{
		/// <summary>
		/// The callback delegate is kept in a field for this object's lifetime because the native
		/// object is given it by SetSink and is only told to drop it during disposal.
		/// </summary>
		private A.TranscoderNotifyCallback CLSSinkHelper;
		
		private TranscoderStatus activityStatus;
		
		private string outputFile;
		
		/// <summary>
		/// Start of the active range. Locate sets it and SetSource resets it to 0.
		/// </summary>
		private double startTime;
		
		/// <summary>
		/// Length of the job. SetSource sets it to the longer of the audio and video lengths,
		/// Locate replaces it, OnNotify raises it when progress passes it, and Close resets it to
		/// 0.
		/// </summary>
		private double totalTime;
		
		/// <summary>
		/// Last progress value that raised ProgressChanged, used to decide when the next event is
		/// due.
		/// </summary>
		private double totalProgress;
		
		private double trimStartTime;
		
		private double trimEndTime;
		
		private double startOffset;
		
		/// <summary>
		/// Last percentage reported. An equal percentage is not reported again unless progress has
		/// moved by at least 1.
		/// </summary>
		private int perCentComplete;
		
		/// <summary>
		/// Priority written to the audio priority filter while priority is enabled; it starts at
		/// 100.
		/// </summary>
		private int _PriorityDown;
		
		private bool _BeForI;
		
		private IntPtr rawObject;
		
		private IVideoStreamSource potographSource;
		
		private IAudioStreamSource audioSource;
		
		private AudioPriorityFilter playbackFeatures;
		
		private AudioResampler audioResampler;
		
		/// <summary>
		/// Last filter of the audio chain. Its output is what the native object receives as audio
		/// input, and ApplyRange writes the range into it.
		/// </summary>
		private RAN sourceRange;
		
		private VideoStreamFormat videoInfo;
		
		private AudioStreamFormat audioInfo;
		
		private MediaTranscoder.OutputStreamCollection outputStreams;
		
		private System.ComponentModel.EventHandlerList eventMulticaster;
		
		public MediaTranscoder()
		{
			this._PriorityDown = 100;
			this.eventMulticaster = new System.ComponentModel.EventHandlerList();
			System.Guid tempGUID = A.ZWM.CB;
			// Any nonzero hr throws before the sink is registered or the output stream collection
			// is built.
			int hr = A.GWM.I(tempGUID, null, 1, A.ZWM.ND, out this.rawObject);
			if ((hr != 0))
			{
				throw new A.EngineCreateException(XEN.I(5840), hr);
			}
			ITranscoder tempISinkOwner = A.NGN.I(A.BKK.I(this.rawObject));
			this.CLSSinkHelper = new A.TranscoderNotifyCallback(this.OnNotify);
			tempISinkOwner.SetSink(this.CLSSinkHelper, System.IntPtr.Zero);
			// The collection is built only after rawObject is set, because its constructor asks
			// this object for Transcoder to read the native output streams.
			this.outputStreams = new MediaTranscoder.OutputStreamCollection(this);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(tempISinkOwner);
		}
		
		private static readonly object UAXActivityStatusChangedEvent = new object();
		
		private static readonly object UAXProgressEvent = new object();
		
		private static readonly object UAXTransformCompleteEvent = new object();
		
		protected override void GB(bool disposing)
		{
			if (disposing)
			{
				// Close runs first, so the job is stopped and the inputs and filters are dropped
				// while the native object still exists. The sink is then set to null before the
				// raw pointer is released, so the native side no longer holds the callback.
				this.Close();
				IntPtr rawPtr = this.rawObject;
				if (A.CFN.I(rawPtr, System.IntPtr.Zero))
				{
					ITranscoder tempISinkOwner = A.NGN.I(System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(rawPtr));
					tempISinkOwner.SetSink(null, System.IntPtr.Zero);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(tempISinkOwner);
					this.rawObject = System.IntPtr.Zero;
					System.Runtime.InteropServices.Marshal.Release(rawPtr);
				}
			}
			base.GB(disposing);
		}
		
		/// <summary>
		/// Handles native notifications. The kind arrives in paramPtr and any data is read from
		/// varResultPtr. It returns 0 for every kind.
		/// </summary>
		private int OnNotify(System.IntPtr thisPtr, int dispID, System.IntPtr paramPtr, System.IntPtr varResultPtr)
		{
			MediaTranscoder owner = this;
			switch ((A.BWM)paramPtr.ToInt32())
			{
				case A.BWM.I:
				{
					// The value at varResultPtr is read as a double. If it exceeds totalTime,
					// totalTime is raised to it so the percentage cannot pass 100.
					System.Double progress = ((double)(System.Runtime.InteropServices.Marshal.PtrToStructure(varResultPtr, typeof(System.Double))));
					if ((progress > owner.totalTime))
					{
						owner.totalTime = progress;
					}
					int newPerCentComplete = 0;
					if ((owner.totalTime > 0))
					{
						// Example: totalTime 200 and progress 50 give round(50 * 100 / 200) = 25
						// percent. With totalTime 0 the percentage stays 0.
						newPerCentComplete = ((int)(System.Math.Round(((progress * 100) 
										/ owner.totalTime))));
					}
					// An event fires when the percentage changes or when progress has moved at
					// least 1 since the last event. With totalTime 1000 and the last event at 50
					// (5 percent), 50.8 is skipped, while 51, still 5 percent, fires because it
					// moved by 1.
					if (((newPerCentComplete != this.perCentComplete) 
										|| ((progress - owner.totalProgress) >= 1)))
					{
						owner.totalProgress = progress;
						this.perCentComplete = newPerCentComplete;
						owner.OnProgressChanged(new System.ComponentModel.ProgressChangedEventArgs(newPerCentComplete, YGN.I));
					}
					break;
				}
				case A.BWM.Z:
				{
					// In the BWM.Z case, progress is forced to 100 before the status becomes
					// Completed and Completed is raised, in that order.
					owner.OnProgressChanged(new System.ComponentModel.ProgressChangedEventArgs(100, YGN.I));
					owner.Status = A.TranscoderStatus.Completed;
					owner.OnCompleted(System.EventArgs.Empty);
					break;
				}
				default:
					break;
			}
			return 0;
		}
		
		/// <summary>
		/// Stops the job, detaches both native inputs, disposes the three audio chain filters and
		/// hands the sources to A.BKK.I before clearing them. The output stream collection is left
		/// in place.
		/// </summary>
		public void Close()
		{
			this.Stop();
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder owner = this.Transcoder;
				owner.SetVideoInput(null);
				owner.SetAudioInput(null);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(owner);
			}
			if ((this.sourceRange != null))
			{
				this.sourceRange.Dispose();
				this.sourceRange = null;
			}
			if ((this.audioResampler != null))
			{
				this.audioResampler.Dispose();
				this.audioResampler = null;
			}
			if ((this.playbackFeatures != null))
			{
				this.playbackFeatures.Dispose();
				this.playbackFeatures = null;
			}
			// When one object serves as both the video and the audio source, it is passed to
			// A.BKK.I only once.
			if ((object.ReferenceEquals(this.potographSource, this.audioSource) 
						&& (this.potographSource != null)))
			{
				A.BKK.I(this.potographSource);
			}
			else
			{
				if ((this.potographSource != null))
				{
					A.BKK.I(this.potographSource);
				}
				if ((this.audioSource != null))
				{
					A.BKK.I(this.audioSource);
				}
			}
			this.potographSource = null;
			this.audioSource = null;
			this.outputFile = string.Empty;
			this.totalTime = 0;
			this.Status = A.TranscoderStatus.Closed;
		}
		
		public bool Open(string mFile)
		{
			// Uses A.DecodeModel.CB and no stream selections.
			return this.Open(mFile, A.DecodeModel.CB, null, null);
		}
		
		public bool Open(string mFile, A.DecodeModel mOutputFormatMode, A.StreamSelection mMetadata, A.StreamSelection mProfile)
		{
			// Close runs first, so if opening fails the previous source is still closed.
			// outputFile then holds mFile.
			this.Close();
			A.CZM tempFfilePlaybackSourceObj = new A.CZM(mFile, A.RCN.I, mMetadata, mProfile, mOutputFormatMode);
			if ((tempFfilePlaybackSourceObj != null))
			{
				this.outputFile = mFile;
				return this.SetSource(tempFfilePlaybackSourceObj);
			}
			return false;
		}
		
		public bool Open(string mFile, A.IEngineFileProvider mFileType, A.DecodeModel mOutputFormatMode, A.StreamSelection mMetadata, A.StreamSelection mProfile)
		{
			this.Close();
			A.CZM tempFfilePlaybackSourceObj = new A.CZM(mFile, mFileType, A.RCN.I, mMetadata, mProfile, mOutputFormatMode);
			if ((tempFfilePlaybackSourceObj != null))
			{
				this.outputFile = mFile;
				return this.SetSource(tempFfilePlaybackSourceObj);
			}
			return false;
		}
		
		/// <summary>
		/// A single object of type IAudioVideoSource serves as both the video and the audio source.
		/// </summary>
		public bool SetSource(A.IAudioVideoSource ffileSource)
		{
			return this.SetSource(ffileSource, ffileSource);
		}
		
		/// <summary>
		/// Connects the audio chain (features, resampler, range) and the video source to the native
		/// object. It returns true when at least one side yields a playlist item. If the job was
		/// running it is started again on the new source.
		/// </summary>
		public virtual bool SetSource(A.IVideoStreamSource pSource, A.IAudioStreamSource aSource)
		{
			// Stays false unless the audio or the video side reports stream info. Only then does
			// Status become Ready.
			bool success = false;
			if (A.BFN.I(this.rawObject, System.IntPtr.Zero))
			{
				return false;
			}
			ITranscoder tempReference = this.Transcoder;
			// Whether the job was running is captured before it is stopped, so it can be restarted
			// below.
			System.Boolean fIsPlaying = ((this.Status == A.TranscoderStatus.Running));
			this.startTime = 0;
			this.totalTime = 0;
			// The native job is stopped directly without changing Status. The status therefore
			// stays Running or Paused until Ready is set below, and stays that way if neither side
			// succeeds.
			if (((this.activityStatus == A.TranscoderStatus.Running) 
						|| (this.activityStatus == A.TranscoderStatus.Paused)))
			{
				tempReference.Stop();
			}
			if ((aSource != null))
			{
				this.audioSource = aSource;
				// The chain is built once and reused. On later calls each filter's Source is
				// reassigned, and a setter reattaches only when the value differs and the filter
				// was already attached. Priority is written only when the priority filter is first
				// created.
				if ((this.playbackFeatures == null))
				{
					this.playbackFeatures = new A.AudioPriorityFilter(aSource);
					this.playbackFeatures.Priority = this._PriorityDown;
				}
				else
				{
					this.playbackFeatures.Source = aSource;
				}
				if ((this.audioResampler == null))
				{
					this.audioResampler = new A.AudioResampler(this.playbackFeatures);
				}
				else
				{
					this.audioResampler.Source = this.playbackFeatures;
				}
				if ((this.sourceRange == null))
				{
					this.sourceRange = new A.RAN(this.audioResampler);
				}
				else
				{
					this.sourceRange.Source = this.audioResampler;
				}
				this.audioResampler.Channels = 2;
				A.IDecodedStream tempMediaItem1 = this.sourceRange.AudioStream;
				if ((tempMediaItem1 != null))
				{
					A.IDemuxedStream tempMediaItem1_PlayListItem = tempMediaItem1.GetInfo();
					if ((tempMediaItem1_PlayListItem != null))
					{
						success = true;
						// The audio length seeds totalTime, and the video length below replaces it
						// only if it is longer: audio 95 and video 96.5 give 96.5.
						this.totalTime = tempMediaItem1_PlayListItem.GetLength();
						System.IntPtr ptr_tempMediaItem1_PlayListItem = tempMediaItem1_PlayListItem.GetAudioFormat();
						// The format pointer is read as a structure of the type from A.IGN.I() and
						// passed through A.JGN.I to get the stored AudioStreamFormat.
						this.audioInfo = A.JGN.I(System.Runtime.InteropServices.Marshal.PtrToStructure(ptr_tempMediaItem1_PlayListItem, System.Type.GetTypeFromHandle(A.IGN.I())));
					}
					tempReference.SetAudioInput(tempMediaItem1);
				}
			}
			if ((pSource != null))
			{
				A.IDecodedStream tempMediaItem2 = pSource.VideoStream;
				if ((tempMediaItem2 != null))
				{
					// The video source is recorded only when it yields a stream.
					this.potographSource = pSource;
					A.IDemuxedStream tempMediaItem2_PlayListItem = tempMediaItem2.GetInfo();
					if ((tempMediaItem2_PlayListItem != null))
					{
						success = true;
						double tempMediaItem2_PlayListItem_Length = tempMediaItem2_PlayListItem.GetLength();
						if ((tempMediaItem2_PlayListItem_Length > this.totalTime))
						{
							this.totalTime = tempMediaItem2_PlayListItem_Length;
						}
						System.IntPtr ptr_tempMediaItem2_PlayListItem = tempMediaItem2_PlayListItem.GetVideoFormat();
						this.videoInfo = A.FGN.I(System.Runtime.InteropServices.Marshal.PtrToStructure(ptr_tempMediaItem2_PlayListItem, System.Type.GetTypeFromHandle(A.EGN.I())));
					}
					tempReference.SetVideoInput(tempMediaItem2);
				}
			}
			System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			if (success)
			{
				this.Status = A.TranscoderStatus.Ready;
				// A job that was running restarts over the whole new source through Locate().
				if (fIsPlaying)
				{
					this.Locate();
				}
			}
			return success;
		}
		
		
		/// <summary>
		/// Writes the range into the RAN filter. Left is startOffset + startTime, Right is
		/// startTime + totalTime - trimEndTime, and Top and Bottom are the trim values. With
		/// startOffset 0, startTime 10, totalTime 60 and trimEndTime 5, Left is 10 and Right is 65.
		/// Each assignment that changes a value makes its own native write.
		/// </summary>
		private void ApplyRange()
		{
			if ((this.sourceRange != null))
			{
				this.sourceRange.Left = this.startOffset + this.startTime;
				this.sourceRange.Right = this.startTime + this.totalTime - this.trimEndTime;
				this.sourceRange.Top = this.trimStartTime;
				this.sourceRange.Bottom = this.trimEndTime;
			}
		}
		
		public void Locate()
		{
			this.Locate(0, 0);
		}
		
		/// <summary>
		/// From Paused it only resumes. From Ready or Completed it sets the range and starts. In
		/// any other state, Running included, it does nothing.
		/// </summary>
		public void Locate(double mTrimStartTime, double mTrimEndTime)
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				if ((this.activityStatus == A.TranscoderStatus.Paused))
				{
					this.Resume();
				}
				else
				{
					if (((this.activityStatus == A.TranscoderStatus.Ready) 
								|| (this.activityStatus == A.TranscoderStatus.Completed)))
					{
						// A non-positive end means run to the end of the native length. With
						// length 120 and start 30 the end becomes 90, and it is never less than 1.
						// With no native length the stored totalTime is used. Only an explicit
						// positive end is passed to SetRange.
						if ((mTrimEndTime <= 0))
						{
							double maxTime = tempReference.GetLength();
							if ((maxTime > 0))
							{
								mTrimEndTime = System.Math.Max((maxTime 
													- mTrimStartTime), 1);
							}
							else
							{
								mTrimEndTime = this.totalTime;
							}
						}
						else
						{
							tempReference.SetRange(mTrimStartTime, mTrimEndTime);
						}
						// The chosen start and end become startTime and totalTime before
						// ApplyRange reads them, so this order matters.
						this.startTime = mTrimStartTime;
						this.totalTime = mTrimEndTime;
						this.ApplyRange();
						tempReference.Start();
						this.Status = A.TranscoderStatus.Running;
					}
				}
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			}
		}
		
		/// <summary>
		/// Only a Running job can pause; other states are left alone.
		/// </summary>
		public void Pause()
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				if ((this.activityStatus == A.TranscoderStatus.Running))
				{
					ITranscoder tempReference = this.Transcoder;
					tempReference.Pause(false);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
					this.Status = A.TranscoderStatus.Paused;
				}
			}
		}
		
		public void Resume()
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				if ((this.activityStatus == A.TranscoderStatus.Paused))
				{
					ITranscoder tempReference = this.Transcoder;
					tempReference.Resume(false);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
					this.Status = A.TranscoderStatus.Running;
				}
			}
		}
		
		/// <summary>
		/// Stop moves a Running or Paused job to Completed, not Ready, and raises no Completed
		/// event. Close relies on it to halt the job before clearing inputs.
		/// </summary>
		public void Stop()
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				if (((this.activityStatus == A.TranscoderStatus.Paused) 
							|| (this.activityStatus == A.TranscoderStatus.Running)))
				{
					ITranscoder tempReference = this.Transcoder;
					tempReference.Stop();
					System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
					this.Status = A.TranscoderStatus.Completed;
				}
			}
		}
		
		public void SeekStart(double mPosition, bool mUpdateTrimStartTime)
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.Seek(mPosition, mUpdateTrimStartTime);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			}
		}
		
		public void SeekEnd(double mPosition, bool mUpdateTrimEndTime)
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.Seek(mPosition, mUpdateTrimEndTime);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			}
		}
		
		/// <summary>
		/// Returns true whenever the native call is made, whatever that call achieved.
		/// </summary>
		public bool FindOrigin()
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.FindOrigin();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
				return true;
			}
			return false;
		}
		
		public bool ResetOrigin()
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.FindOrigin();
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The format and output file go straight to the native object. Nothing is stored here, so
		/// OutputFile does not change.
		/// </summary>
		public void SetOutputFormat(A.YVM newFormat, string outputFile)
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.SetOutputFormat(newFormat, outputFile);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			}
		}
		
		public void SetCompatibilityMode(bool mForceCompatibilityMode)
		{
			if (A.CFN.I(this.rawObject, System.IntPtr.Zero))
			{
				ITranscoder tempReference = this.Transcoder;
				tempReference.SetCompatibilityMode(mForceCompatibilityMode);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(tempReference);
			}
		}
		
		/// <summary>
		/// Handlers are looked up in the EventHandlerList under a private static key each time an
		/// event is raised, so raising an event with no subscribers does nothing.
		/// </summary>
		protected virtual void OnStatusChanged(A.StatusChangedEventArgs e)
		{
			A.StatusChangedEventHandler handler = ((A.StatusChangedEventHandler)(this.eventMulticaster[MediaTranscoder.UAXActivityStatusChangedEvent]));
			if ((handler != null))
			{
				handler(this, e);
			}
		}
		
		protected virtual void OnProgressChanged(System.ComponentModel.ProgressChangedEventArgs e)
		{
			System.ComponentModel.ProgressChangedEventHandler handler = ((System.ComponentModel.ProgressChangedEventHandler)(this.eventMulticaster[MediaTranscoder.UAXProgressEvent]));
			if ((handler != null))
			{
				handler(this, e);
			}
		}
		
		protected virtual void OnCompleted(System.EventArgs e)
		{
			System.EventHandler handler = ((System.EventHandler)(this.eventMulticaster[MediaTranscoder.UAXTransformCompleteEvent]));
			if ((handler != null))
			{
				handler(this, e);
			}
		}
		
		/// <summary>
		/// Each read wraps the raw pointer anew. Every caller in this class releases the wrapper
		/// with ReleaseComObject when done.
		/// </summary>
		internal ITranscoder Transcoder
		{
			get
			{
				return A.NGN.I(A.BKK.I(this.rawObject));
			}
		}
		public string OutputFile
		{
			get
			{
				return this.outputFile;
			}
		}
		public double StartTime
		{
			get
			{
				return this.startTime;
			}
		}
		public double TotalTime
		{
			get
			{
				return this.totalTime;
			}
		}
		/// <summary>
		/// Holds the last value reported through ProgressChanged, not every value received.
		/// </summary>
		public double Progress
		{
			get
			{
				return this.totalProgress;
			}
		}
		/// <summary>
		/// Trim values are only stored here. They reach the RAN filter through ApplyRange when
		/// Locate next starts a job.
		/// </summary>
		public double TrimStartTime
		{
			get
			{
				return this.trimStartTime;
			}
			set
			{
				if ((value != this.trimStartTime))
				{
					this.trimStartTime = value;
				}
			}
		}
		public double TrimEndTime
		{
			get
			{
				return this.trimEndTime;
			}
			set
			{
				if ((value != this.trimEndTime))
				{
					this.trimEndTime = value;
				}
			}
		}
		public bool IsRunning
		{
			get
			{
				return ((this.activityStatus == A.TranscoderStatus.Running) 
							|| (this.activityStatus == A.TranscoderStatus.Paused));
			}
		}
		public A.TranscoderStatus Status
		{
			get
			{
				return this.activityStatus;
			}
			// Only a real change raises StatusChanged, with the old and the new value. Setting the
			// same status twice raises nothing.
			private set
			{
				if ((this.activityStatus != value))
				{
					A.TranscoderStatus prevStatus = this.activityStatus;
					this.activityStatus = value;
					this.OnStatusChanged(new A.StatusChangedEventArgs(prevStatus, value));
				}
			}
		}
		public bool PriorityDisabled
		{
			get
			{
				return this._BeForI;
			}
			// Disabling writes 0 to the priority filter, and enabling writes back the stored
			// Priority. With no filter yet, only the flag changes.
			set
			{
				if ((value != this._BeForI))
				{
					this._BeForI = value;
					if ((this.playbackFeatures != null))
					{
						if (value)
						{
							this.playbackFeatures.Priority = 0;
						}
						else
						{
							this.playbackFeatures.Priority = this._PriorityDown;
						}
					}
				}
			}
		}
		public int Priority
		{
			get
			{
				return this._PriorityDown;
			}
			set
			{
				if ((value != this._PriorityDown))
				{
					this._PriorityDown = value;
					if ((this.playbackFeatures != null))
					{
						this.playbackFeatures.Priority = value;
					}
				}
			}
		}
		public MediaTranscoder.OutputStreamCollection OutputStreams
		{
			get
			{
				return this.outputStreams;
			}
		}
		public A.AudioStreamFormat AudioInfo
		{
			get
			{
				return this.audioInfo;
			}
		}
		public A.VideoStreamFormat VideoInfo
		{
			get
			{
				return this.videoInfo;
			}
		}
		
		public event A.StatusChangedEventHandler StatusChanged
		{
			add
			{
				this.eventMulticaster.AddHandler(MediaTranscoder.UAXActivityStatusChangedEvent, value);
			}
			remove
			{
				this.eventMulticaster.RemoveHandler(MediaTranscoder.UAXActivityStatusChangedEvent, value);
			}
		}
		
		public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged
		{
			add
			{
				this.eventMulticaster.AddHandler(MediaTranscoder.UAXProgressEvent, value);
			}
			remove
			{
				this.eventMulticaster.RemoveHandler(MediaTranscoder.UAXProgressEvent, value);
			}
		}
		
		public event System.EventHandler Completed
		{
			add
			{
				this.eventMulticaster.AddHandler(MediaTranscoder.UAXTransformCompleteEvent, value);
			}
			remove
			{
				this.eventMulticaster.RemoveHandler(MediaTranscoder.UAXTransformCompleteEvent, value);
			}
		}
		
		/// <summary>
		/// Mirrors the native output stream set as a list of TranscoderOutputStream wrappers kept
		/// in step with it index for index. Adding goes only through the typed Add overloads, which
		/// take a format pointer and a crop. The generic IList add, insert and indexer setter throw
		/// NotSupportedException.
		/// </summary>
		public class OutputStreamCollection : A.DisposableBase, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
		{
			private MediaTranscoder Ffilter;
			
			private ITranscoderOutputStreams outputFormatStreamSet;
			
			private System.Collections.ArrayList elements;
			
			internal OutputStreamCollection(MediaTranscoder Ffilter)
			{
				this.Ffilter = Ffilter;
				ITranscoder transcoder = Ffilter.Transcoder;
				this.outputFormatStreamSet = transcoder.GetOutputStreams();
				int streamCount = this.outputFormatStreamSet.GetCount();
				this.elements = new System.Collections.ArrayList(streamCount);
				if ((streamCount > 0))
				{
					for (int i = 0
					; (i < streamCount); 
					i++)
					{
						ITranscoderOutputStream tempIOutputFormatStream = this.outputFormatStreamSet.GetItem(i);
						A.TranscoderOutputStream item = new A.TranscoderOutputStream(Ffilter, tempIOutputFormatStream);
						this.elements.Add(item);
					}
					this[0].IsCurrent = true;
				}
				System.Runtime.InteropServices.Marshal.ReleaseComObject(transcoder);
			}
			
			/// <summary>
			/// The owner link is dropped and, when disposing, every wrapper is removed. The native
			/// set is then finally released even when not disposing.
			/// </summary>
			protected override void GB(bool disposing)
			{
				this.Ffilter = null;
				if (disposing)
				{
					this.Clear();
				}
				if ((this.outputFormatStreamSet != null))
				{
					System.Runtime.InteropServices.Marshal.FinalReleaseComObject(this.outputFormatStreamSet);
					this.outputFormatStreamSet = null;
				}
				base.GB(disposing);
			}
			
			public A.TranscoderOutputStream Add(System.IntPtr pVBFormat, A.RECT pCrop)
			{
				ITranscoderOutputStream tempStream = this.outputFormatStreamSet.Add(pVBFormat, ref pCrop);
				A.TranscoderOutputStream newOutputFormatStreamObject = new A.TranscoderOutputStream(this.Ffilter, tempStream);
				// The first stream added to an empty collection becomes current.
				if ((this.Count == 0))
				{
					newOutputFormatStreamObject.IsCurrent = true;
				}
				int index = this.elements.Add(newOutputFormatStreamObject);
				return newOutputFormatStreamObject;
			}
			
			public A.TranscoderOutputStream Add(System.IntPtr pVBFormat, int left, int top, int right, int bottom)
			{
				// The four edges are packed into a RECT with FromLTRB before going to the same
				// native Add.
				A.RECT tempCrop = A.RECT.FromLTRB(left, top, right, bottom);
				ITranscoderOutputStream tempStream = this.outputFormatStreamSet.Add(pVBFormat, ref tempCrop);
				A.TranscoderOutputStream newOutputFormatStreamObject = new A.TranscoderOutputStream(this.Ffilter, tempStream);
				int index = this.elements.Add(newOutputFormatStreamObject);
				return newOutputFormatStreamObject;
			}
			
			int System.Collections.IList.Add(object value)
			{
				throw new System.NotSupportedException();
			}
			
			public void Clear()
			{
				// Removal runs from the last index down, so each item still to be removed has the
				// same index in the native set and in the list.
				for (int i = this.elements.Count - 1
				; (i >= 0); 
				i--)
				{
					A.TranscoderOutputStream value = ((A.TranscoderOutputStream)(this.elements[i]));
					int deletedIndex = this.outputFormatStreamSet.Remove(i);
					this.elements.RemoveAt(i);
					value.Dispose();
				}
				this.elements.Clear();
			}
			
			bool System.Collections.IList.Contains(object value)
			{
				return this.elements.Contains(value);
			}
			
			int System.Collections.IList.IndexOf(object value)
			{
				return this.elements.IndexOf(value);
			}
			
			void System.Collections.IList.Insert(int index, object value)
			{
				throw new System.NotSupportedException();
			}
			
			bool System.Collections.IList.IsFixedSize
			{
				get
				{
					return false;
				}
			}
			bool System.Collections.IList.IsReadOnly
			{
				get
				{
					return false;
				}
			}
			void System.Collections.IList.Remove(object value)
			{
				// A null value matches nothing and is ignored. A value of another type makes the
				// cast throw.
				this.Remove(((A.TranscoderOutputStream)(value)));
			}
			
			public int IndexOf(A.TranscoderOutputStream value)
			{
				return this.elements.IndexOf(value);
			}
			
			public bool Contains(A.TranscoderOutputStream value)
			{
				return this.elements.Contains(value);
			}
			
			public void Remove(A.TranscoderOutputStream value)
			{
				int index = this.elements.IndexOf(value);
				if ((index >= 0))
				{
					this.RemoveAt(index);
				}
			}
			
			public void RemoveAt(int index)
			{
				// The list entry and the native stream at the same index are removed before the
				// wrapper is disposed. An index out of range throws from the list before anything
				// changes.
				A.TranscoderOutputStream value = ((A.TranscoderOutputStream)(this.elements[index]));
				this.elements.RemoveAt(index);
				int deletedIndex = this.outputFormatStreamSet.Remove(index);
				value.Dispose();
			}
			
			public A.TranscoderOutputStream this[int index]
			{
				get
				{
					return ((A.TranscoderOutputStream)(this.elements[index]));
				}
				set
				{
					throw new System.NotSupportedException();
				}
			}
			object System.Collections.IList.this[int index]
			{
				get
				{
					return this.elements[index];
				}
				set
				{
					throw new System.NotSupportedException();
				}
			}
			
			public void CopyTo(System.Array array, int index)
			{
				this.elements.CopyTo(array, index);
			}
			
			public int Count
			{
				get
				{
					return this.elements.Count;
				}
			}
			
			public bool IsSynchronized
			{
				get
				{
					return this.elements.IsSynchronized;
				}
			}
			
			public object SyncRoot
			{
				get
				{
					return this.elements.SyncRoot;
				}
			}
			
			public System.Collections.IEnumerator GetEnumerator()
			{
				return this.elements.GetEnumerator();
			}
		}
	}
}
