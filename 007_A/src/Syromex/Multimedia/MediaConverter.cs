/*
 * Builds and runs a transcoding task on a native media converter. The constructor creates the
 * converter through the interface factory and takes its decode-manager and encode-control
 * interfaces. The caller queues sources and sets the output target, split, encode, subpicture and
 * fade settings. StartInternal hands all of this to the engine in a fixed order: decoder sources
 * and trims, then encoder channels, then per-stream filter chains, then the start of the work
 * task. The engine calls back into ConverterCallback, which turns its messages into
 * ProgressChanged events and returns a handler's Cancel to the engine. Settings objects are
 * created on first read, and Dispose releases the COM interfaces, the output storage and the raw
 * converter pointer.
 */
namespace Syromex.Multimedia{
	using System;
	using System.IO;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;

	using Syromex.Common;
	using Syromex.COM;
	using Syromex.Multimedia.Interfaces;
	using ZALRELIN.Common;

	/// <summary>
	/// 媒体解码类
	/// </summary>
	public class MediaConverter : DisposableObject
	{
		#region Converter Struct
		
		/// <summary>
		/// One queued input. The path overload of AddSource fills fileName and leaves source null;
		/// the provider overload fills source and leaves fileName empty. StartInternal writes
		/// length and hsource when it registers the source with the decode manager.
		/// </summary>
		public class Source
		{
			/// <summary>
			/// FileName
			/// </summary>
			public string fileName;
			/// <summary>
			/// Source Object
			/// </summary>
			public IComFileProvider source;
			public DEC_MODEL mode;
			public SOURCE_TYPE sourceType;

			/// <summary>
			/// Duration from the source's media info, in the same seconds unit as the clip start
			/// and length given to Start.
			/// </summary>
			internal double length;
            /// <summary>
            /// Handle returned by the decode manager's AddSource. It is used to select streams,
            /// read media info and set trims for this source.
            /// </summary>
            internal IntPtr hsource;

			public Source(string fileName, IComFileProvider source, DEC_MODEL mode, SOURCE_TYPE sourceType)
			{
				// A null path is stored as an empty string, so the decode manager gets a string
				// even for provider-based sources.
				this.fileName = fileName == null? string.Empty : fileName;
				this.source = source;
				this.mode = mode;
				this.sourceType = sourceType;
			}
		}

		/// <summary>
		/// Fade lengths use the same time unit as the clip passed to Start. These settings exist
		/// only after FadeParams is read, and they reach the audio chain only when either length is
		/// above zero.
		/// </summary>
		public class CFadeParams
		{
			public double FadeInLength;

			public double FadeOutLength;
		}

		/// <summary>
		/// SubPicture Title
		/// </summary>
		public class SubPicTitleParams
		{
			/// <summary>
			/// Picture composited over the video. It is used only when File.Exists finds it at
			/// start time.
			/// </summary>
			public string subPicFileName;
			/// <summary>
			/// Passed unchanged to the compositor item's SetOpacity.
			/// </summary>
			public int	opacity;
			public SubPicStyle SubStyle {get{return subPicStyle;} set{subPicStyle = value;} }
			internal SubPicStyle subPicStyle;
		}

        /// <summary>
        /// 媒体分割参数匣.
        /// </summary>
        public class SplitParams
        {
            /// <summary>
            /// Encode-control interface of the owning converter; every split setting and query goes
            /// straight to it.
            /// </summary>
            private IEncodeCtrlBase converter;
            private SplitStyle splitStyle;
            private uint limit;

            internal SplitParams(IEncodeCtrlBase converter)
            {
                this.converter = converter;
            }

            /// <summary>
            /// 设置分割的方式和设置分割的数值.
            /// </summary>
            public void SplitBy(SplitStyle style, uint limit)
            {
                // Style and limit are recorded before the switch, so SplitStyle and Limit report
                // the last request even for styles the encoder never receives.
                this.splitStyle = style;
                this.limit = limit;
                // Only ByTime and BySize are forwarded to the encoder; any other style just
                // changes the stored values.
                switch (style)
                {
                    case SplitStyle.ByTime:
                        converter.SetFileDurationLimitation(limit);
                        break;
                    case SplitStyle.BySize:
                        converter.SetFileSizeLimitation(limit);
                        break;
                }
            }

            /// <summary>
            /// 按时长进行分割.
            /// </summary>
            /// <param name="limitTime">单位：毫秒.</param>
            public void SplitByTime(uint limitTime)
            {
                SplitBy(SplitStyle.ByTime, limitTime);
            }
            public void SplitByTime(double duration)
            {
                // Converts seconds to milliseconds and truncates: 2.5 becomes 2500, and 0.0004
                // becomes 0.
                uint limitTime = (uint)(duration * 1000);
                SplitBy(SplitStyle.ByTime, limitTime);
            }
            /// <summary>
            /// 按大小进行分割.
            /// </summary>
            /// <param name="limitSize">单位：MB.</param>
            public void SplitBySize(uint limitSize)
            {
                SplitBy(SplitStyle.BySize, limitSize);
            }

            /// <summary>
            /// 判断当前的分割方式.
            /// </summary>
            public SplitStyle SplitStyle
            {
                get { return this.splitStyle; }
            }
            /// <summary>
            /// 判断当前分割的限制.
            /// </summary>
            public uint Limit
            {
                get { return this.limit; }
            }

            /// <summary>
            /// 取得分割文件个数.
            /// </summary>
            public int Count	//const
            {
                // Queries the encoder on each read, so the count reflects whatever the encoder has
                // produced so far.
                get { return this.converter.GetResultFileCount(); }
            }
            /// <summary>
            /// 取得分割的文件列表.
            /// </summary>
            /// <param name="index">分割文件的索引.</param>
            /// <returns>指定分割文件的文件名.</returns>
            public string this[int index]	//const
            {
                // The index goes to the encoder unchanged, and range checking is left to the
                // encoder.
                get { return this.converter.GetResultFile(index); }
            }
        }

        /// <summary>
        /// 媒体编码器输出参数.
        /// </summary>
        public class EncoderParams
        {
            private IMediaConverterEx converter;
            internal EncodeParam encParam;
            internal EncoderParams(IMediaConverterEx converter)
            {
                this.converter = converter;
                // Starts from a fresh EncodeParam; StartInternal reads this instance through the
                // internal field.
                encParam = new EncodeParam();
            }

            /// <summary>
            /// 编码格式.
            /// </summary>
            public uint FourCC	//FourCharacterCode
            {
                get { return this.encParam.FourCC; }
                set { this.encParam.FourCC = value; }
            }

            /// <summary>
            /// 编码是否采用两遍编码模式.
            /// </summary>
            public bool TwoPassMode
            {
                // The getter reads only the video flag, while the setter sets video and audio
                // together. The two can differ only if Param was edited directly.
                get { return this.encParam.Video.VideoParamEx.TwoPass; }
                set
                {
                    this.encParam.Video.VideoParamEx.TwoPass = value;
                    this.encParam.Audio.AudioParamEx.TwoPass = value;
                }
            }

            /// <summary>
            /// 编码的属性值.
            /// </summary>
            public EncodeParam Param
            {
                get { return this.encParam; }
                // Replacing Param swaps the whole object StartInternal will use, including FourCC
                // and the two-pass flags.
                set { this.encParam = value; }
            }

            /// <summary>
            /// 预测转换结果需要的磁盘空间大小.
            /// </summary>
            public Int64 EstimateDiskSpace
            {
                get
                {
                    return -1;
                }
            }
        }

		#endregion

		#region Constructor and Destructor
        /// <summary>
        /// Engine time units per second. Seconds are multiplied by it for trim points, and engine
        /// positions are divided by it for progress; for example, 1.5 s becomes 15,000,000.
        /// </summary>
        const long TIME_SCALE = 10000000;
		/// <summary>
		/// Any nonzero HRESULT from the factory becomes a CreateInterfaceException carrying that
		/// code. Otherwise the raw pointer is wrapped and the decode and encode interfaces are
		/// taken from it.
		/// </summary>
		public MediaConverter()
		{
			int hr = WSInterfaceFactory.CreateInstance(mmids.CLSID_CMediaConverterEx, null, 1, mmids.IID_IMediaConverterEx, out converterPtr);
			if(hr != 0)
			{
				throw new CreateInterfaceException("Could not init media converter.", hr);
			}

			// converterPtr keeps the reference returned by CreateInstance. The wrapper made here
			// is a separate managed object, released on its own in Dispose.
			converter = (IMediaConverterEx)Marshal.GetObjectForIUnknown(converterPtr);
			decodeMgr = (IDecMgrExBase)converter.GetDecMgrExBaseInterface();
            encodeCtrl = converter.GetEncodeCtrlBaseInterface();

            // Held in a field so the delegate stays reachable for as long as the native engine may
            // call it after SetCallBack.
            callback = new ConverterCallback(this.ConverterCallback);
		}

        /// <summary>
        /// Releases the child interfaces before the converter they came from, then the output
        /// storage, then the CreateInstance reference. Each field is cleared, so a later call finds
        /// nothing left to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (null != decodeMgr)
            {
                Marshal.ReleaseComObject(decodeMgr);
            }
            if (null != decodeMgr)
            {
                Marshal.ReleaseComObject(encodeCtrl);
            }

            IMediaConverterEx converter = this.converter;
            if (null != converter)
            {
                this.converter = null;
                // FinalReleaseComObject drops every reference this wrapper holds at once, so any
                // other copy of the same wrapper stops working.
                Marshal.FinalReleaseComObject(converter);
            }

            this.CloseOutputStream();

            IntPtr converterPtr = this.converterPtr;
            if (IntPtr.Zero != converterPtr)
            {
                this.converterPtr = IntPtr.Zero;
                // Balances the reference CreateInstance returned in the constructor.
                Marshal.Release(converterPtr);
            }

            this.converter = null;
            this.decodeMgr = null;
            this.encodeCtrl = null;

            base.Dispose(disposing);
        }

		#endregion

		#region COMMoniker 与文件名接口互操作，转换文件系统接口操作
		/// <summary>
		/// Only queues the path; nothing reaches the engine until StartInternal. Sources are added
		/// in insertion order and laid end to end on one timeline.
		/// </summary>
		public void AddSource(string mediaPath, DEC_MODEL mode, SOURCE_TYPE sourceType)
		{
			sources.Add(new Source(mediaPath, null, mode, sourceType));
		}
		
		/// <summary>
		/// Queues a provider object; StartInternal takes and drops the COM reference for it.
		/// </summary>
		public void AddSource(IComFileProvider source, DEC_MODEL mode, SOURCE_TYPE sourceType)
		{
			sources.Add(new Source(null, source, mode, sourceType));
		}

		#endregion
		
		/// <summary>
		/// Once assigned, the storage belongs to the converter and is disposed here, during
		/// Dispose.
		/// </summary>
		private void CloseOutputStream()
		{
			if(this.outputStorage != null)
			{
				COMHelper.DisposeComObject(this.outputStorage);
				this.outputStorage = null;
			}
		}

		/// <summary>
		/// The return value goes back to the engine: 1 when a handler set Cancel, otherwise 0.
		/// Messages that raise no event also return 0.
		/// </summary>
		private int ConverterCallback(ConverterMessage msg, 
			Int64 wParam, IntPtr lpParam, IntPtr pPrivate)
		{
			MediaEncodingStep step;
			int percent = this.lastpercent;

			switch(msg)
			{
				case ConverterMessage.PROGRESSUPDATE:
					// Dividing by TIME_SCALE/100 gives seconds times 100, and dividing that by
					// totalLength gives percent. For example, wParam 300,000,000 with totalLength
					// 60 gives 3000 / 60 = 50.
					percent = (int)(((double)wParam)/(double)(TIME_SCALE / 100)/this.totalLength);
					// An event fires only when both the position and the percent have grown.
					// Repeated or backward positions, and updates within the same percent, return
					// 0 silently.
					if(this.lastwparam < wParam && this.lastpercent < percent)
					{
						this.lastwparam = wParam;
						this.lastpercent = percent;
						// The value is clamped after it is stored, so lastpercent can exceed 100
						// while the event never carries more than 100.
						percent = Math.Max(0, Math.Min(100, percent));
						step = MediaEncodingStep.Encoding;
					}
					else
						return(0);
					break;
				case ConverterMessage.TASKFINISH:
					step = MediaEncodingStep.Finished;
					break;
				// Error events carry the last reported percent, because percent starts from
				// lastpercent.
				case ConverterMessage.SOURCE_EXCEPTION:
				case ConverterMessage.STREAM_EXCEPTION:
				case ConverterMessage.FILE_EXCEPTION:
					step = MediaEncodingStep.Error;
					break;

				case ConverterMessage.FILE_CREATE:
					step = MediaEncodingStep.FileCreated;
					break;
				case ConverterMessage.FILE_START:
					step = MediaEncodingStep.FileStarted;
					break;
				case ConverterMessage.FILE_FINISH:
					step = MediaEncodingStep.FileFinished;
					break;
				// Frame-draw notifications never raise an event.
				case ConverterMessage.VIEWDRAWAFRAM:
					return 0;

				// Unlisted messages return before an event is built.
				default:
					step = MediaEncodingStep.Unknown;
					return 0;
			}

			MediaEncodeProgressEventArgs e = new MediaEncodeProgressEventArgs(step, percent);
			this.OnProgressChanged(e);
			return e.Cancel? 1:0;
		}

		private void OnProgressChanged(MediaEncodeProgressEventArgs e)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate.
			MediaEncodeProgressEventHandler handler = this.progressChanged;
			if(handler != null)
				handler(this, e);
		}

		/// <summary>
		/// clipStart and clipLen are seconds on the combined timeline of all sources; a clipLen of
		/// zero or less means no trimming. The order is fixed: decode settings are confirmed before
		/// encoder channels are added, and encoder settings are confirmed before the filter chains
		/// join decoder streams to sink streams.
		/// </summary>
		private int StartInternal(double clipStart, double clipLen)
		{
			{
				IMediaConverterEx converter = this.Interface;

				//首先进行配置模块的运行设定
				converter.BeginConfigConverterWorkTask();
				converter.SetWorktaskType(AV_WORKTASK_TYPE.CODEC);
				// Sources are decoded independently and placed end to end on the timeline through
				// begintime.
				this.decodeMgr.SetMultiSourceModel(MULTI_SOURCE_MODEL.INDEPENDENT);
				converter.SetCallBack(this.callback, IntPtr.Zero);
			
				// One counter hands out indexes to both video and audio in order. For a single
				// source with both streams, video gets 0 and audio gets 1.
				int streamIndex = -1;
				int iVideoStreamIndex = -1;
				int iAudioStreamIndex = -1;

				//编码参数.
				EncodeParam encParam = this.EncodeParams.encParam;
				// Both flags start from the encode params. Once any source lacks that stream the
				// flag stays true, so later sources skip the stream and no channel is built for
				// it.
				bool isNoVideo = encParam.VideoDisable;
				bool isNoAudio = encParam.AudioDisable;              

				// Start of the current source on the combined timeline, in seconds.
				double begintime = 0;
				this.totalLength = 0;

				foreach(Source source in this.sources)
				{
					IntPtr pSource = IntPtr.Zero;

					// 转移所有权到 source slot. decode manager负责释放.
					if(source.source != null)
					{
						//没有考虑COM对象不是托管的情况
						pSource = Marshal.GetIUnknownForObject(source.source);
					}
					// The source is registered even if its media info later comes back null. In
					// that case no stream is selected and no length is counted for it.
					IntPtr hSource = this.decodeMgr.AddSource(source.fileName, source.source, source.mode, source.sourceType);
					source.hsource = hSource;

					IMediaInfo fileInfo = this.decodeMgr.GetMediaInfo(hSource);

					double length = 0;
					if(fileInfo != null)
					{
						MediaFileInfo mediaInfo = new MediaFileInfo(fileInfo);
						DecParam videoDec = null, audioDec = null;
						// A missing stream comes back as a null param, which turns that stream off
						// for the rest of the run.
						mediaInfo.GetDecodeParam(ref videoDec, ref audioDec);

						Marshal.FinalReleaseComObject(fileInfo);

						if(videoDec == null) isNoVideo = true;
						if(!isNoVideo)
						{
							// Every source that keeps video takes the next free index, so the
							// variable ends up holding the last source's index. Two sources with
							// both streams use 0 and 1, then 2 and 3.
							iVideoStreamIndex = streamIndex = streamIndex + 1;
							this.decodeMgr.SelectStream(hSource, videoDec.Track, false, iVideoStreamIndex);
						}

						if(audioDec == null) isNoAudio = true;
						if(!isNoAudio)
						{
							iAudioStreamIndex = streamIndex = streamIndex + 1;
							this.decodeMgr.SelectStream(hSource, audioDec.Track, false, iAudioStreamIndex);
						}

						double dur = mediaInfo.Length;
						source.length = dur;

						// The part of this source that falls inside the clip; the trims below
						// subtract whatever lies outside it.
						double fragLen = dur;
						if(clipLen > 0)
						{
							STrimSegment trim = new STrimSegment();
							if(clipStart > begintime)
							{
								// The skip is capped at the source length when that length is
								// known. Example: sources of 100 s and 50 s with clipStart 120 and
								// clipLen 20. The first source skips all 100 s, leaving fragLen 0.
								// The second is at begintime 100, so it skips 20 s.
								double skip = (dur > 0) ? Math.Min(clipStart - begintime, dur) : (clipStart - begintime);
								trim.StartTime = (long)(skip*TIME_SCALE);
								fragLen -= skip;
							}
							// The end point is relative to this source. In the example above,
							// EndTime is 140 − 100 = 40 s, and fragLen drops by 150 − 140 = 10 to
							// 20.
							if(clipStart + clipLen < begintime + dur)
							{
								trim.EndTime = (long)((clipStart + clipLen - begintime)*TIME_SCALE);
								fragLen -= (begintime + dur - (clipStart + clipLen));
							}
							IMediaSetting setting = this.decodeMgr.GetMediaSettingInterace(hSource);
							// Existing trims are cleared first, so a source keeps exactly the one
							// segment added next.
							setting.RemoveAllTrimSegments();
							STrimSegment newTrim;
							setting.AddTrimSegment(out newTrim, trim, true, true);
							Marshal.ReleaseComObject(setting);
						}
						// A source with unknown or zero length adds nothing to totalLength and
						// does not move begintime, so the next source starts at the same point.
						if(dur > 0)
						{
							this.totalLength += fragLen;
							begintime += dur;
						}
					}

					if(pSource != IntPtr.Zero)
					{
						// Drops the reference taken by GetIUnknownForObject. If the remaining
						// count reaches zero, the provider is disposed.
						int refCount = Marshal.Release(pSource);
						if(refCount <= 0)
						{
							COMHelper.DisposeComObject(source.source);
						}
					}

					//片段到达或者超过结尾
					if(clipLen > 0 && begintime >= clipStart + clipLen)
						break;
				}

				// totalLength is the progress divisor in ConverterCallback. A zero or negative
				// total is replaced with 180 so the percent calculation never divides by zero.
				if(this.totalLength <= 0)
				{
					this.totalLength = 180;
				}
				// Without a clip, the fade-out below is placed at the end of the whole timeline.
				if(clipLen <= 0)
				{
					clipStart = 0;
					clipLen = this.totalLength;
				}
				// Decoder settings are locked here, before any encoder channel is added.
				converter.ConfirmDecMgrSetting();

				//Ex Config
				encodeCtrl.SetOutputFormat(encParams.FourCC);

				//device output setting
                if (!(null == outputFile || outputFile.Length < 1))
				{
                    // Only the file name goes to SetOutputFile; the directory comes from the
                    // storage set just before.
                    FileInfo outputFileInfo = new FileInfo(outputFile);
					// An assigned OutputStorage takes precedence. Otherwise the output file's
					// directory is wrapped as the storage.
					if(null != outputStorage)
					{
						encodeCtrl.SetOutputStorage(outputStorage);
					}
					else
					{
						encodeCtrl.SetOutputStorage(new ComDirectoryConsumer(outputFileInfo.Directory));
					}
                    encodeCtrl.SetOutputFile(outputFileInfo.Name);
				}

				//video channel
				if(!isNoVideo)
				{
					// The index is assigned here when no source selected a video stream, for
					// example when the source list is empty.
					if(iVideoStreamIndex < 0)
					{
						iVideoStreamIndex = streamIndex = streamIndex + 1;
					}
					// encParam is marked video-only for this channel; the audio block flips the
					// flags again before its own AddChannel.
					encParam.VideoDisable = isNoVideo;
					encParam.AudioDisable = true;
					encodeCtrl.AddChannel(iVideoStreamIndex, ref encParam, IntPtr.Zero);

					// Only the two fixed ratios set a display aspect, and they set it on stream 0;
					// other zoom modes leave it unset.
					switch (encParam.Video.ResizeStyle)
					{
						case VideoZoomMode.ResizeTo16_9:
							encodeCtrl.SetDisplayResulotion(0, 16, 9);
							break;
						case VideoZoomMode.ResizeTo4_3:
							encodeCtrl.SetDisplayResulotion(0, 4, 3);
							break;
					}
				}

				//audio channel
				if(!isNoAudio)
				{
					if(iAudioStreamIndex < 0)
					{
						iAudioStreamIndex = streamIndex = streamIndex + 1;
					}
					encParam.VideoDisable = true;
					encParam.AudioDisable = isNoAudio;
					encodeCtrl.AddChannel(iAudioStreamIndex, ref encParam, IntPtr.Zero);
				}

				converter.ConfirmEncMgrSetting();

                //接到解码模块后面的处理模块
				if(!isNoVideo)
				{
                    VideoFilterBuilder videoFilterBuilder = new VideoFilterBuilder();
					// Chain for this stream: decoder stream, then the filter builder (resize and
					// optional subpicture), then the converter input, then the sink.
					IMediaStream inStream = converter.GetDecoderStream(iVideoStreamIndex);
					videoFilterBuilder.SetInputVideoStream(inStream);
					// On platforms other than Windows, each stream wrapper is released as soon as
					// it has been handed on.
					if(!OSUtils.IsWindows)
					{
						if(inStream != null) Marshal.ReleaseComObject(inStream);
					}
                    IVideoResizer resizer = videoFilterBuilder.GetVideoResizer();
                    resizer.SetOutputSize(encParam.Video.Width, encParam.Video.Height);
                    resizer.SetInterpolationMode(encParam.Video.Interpolation);
                    resizer.SetResizeMode(encParam.Video.ResizeStyle);
                    
                    #region Add SubPic in Video Compositioner
                    // Reading SubPicParams creates the params on demand. File.Exists returns false
                    // for a null or empty path, so no compositor is set up unless the file really
                    // exists.
                    if (File.Exists(this.SubPicParams.subPicFileName))
                    {
                        IVideoCompositor compositer = videoFilterBuilder.GetVideoCompositor();
                        IVideoCompositonItem vci = compositer.AddByFileName(this.subPicParams.subPicFileName, new Syromex.COM.ComFileProvider(this.subPicParams.subPicFileName));
                        vci.SetOpacity(this.subPicParams.opacity);
                    }
                    #endregion

                    IMediaStream outStream = videoFilterBuilder.GetOutPutVideoStream();
					converter.SetInputStream(iVideoStreamIndex, outStream);
					if(!OSUtils.IsWindows)
					{
						if(outStream != null) Marshal.ReleaseComObject(outStream);
					}
					ISinkMediaStream sinkStream = converter.GetSinkStream(iVideoStreamIndex);
					converter.SetOutputStream(iVideoStreamIndex, sinkStream);
					if(!OSUtils.IsWindows)
					{
						if(sinkStream != null) Marshal.ReleaseComObject(sinkStream);
					}
				}
				if(!isNoAudio)
				{
					AudioFilteBuilder audioFilterBuilder = new AudioFilteBuilder();
					IMediaStream inStream = converter.GetDecoderStream(iAudioStreamIndex);
					audioFilterBuilder.SetInputAudioStream(inStream);
					if(!OSUtils.IsWindows)
					{
						if(inStream != null) Marshal.ReleaseComObject(inStream);
					}
					IAudioProcess audioProcess = audioFilterBuilder.GetAudioProcess();
					audioProcess.SetSampleRate(encParam.Audio.SampleRate);
					audioProcess.SetChannels(encParam.Audio.Channels);

					//Audio Fade Parameters;
					IAudioFade audioFade = audioFilterBuilder.GetAudioFade();
					// fadeParams is non-null only if FadeParams was read before the start.
					if(this.fadeParams != null)
					{
                        if(this.fadeParams.FadeInLength > 0 || 
                            this.fadeParams.FadeOutLength > 0)
					    {	
						    // The fade-in runs from 0, and the fade-out begins FadeOutLength
						    // before the clip end. For example, clipLen 60 with a 5 s fade-out
						    // gives a fade-out from 55 to 60.
						    audioFade.SetFadeInOutTime(0, 
								this.fadeParams.FadeInLength,
								clipLen - this.fadeParams.FadeOutLength,
								this.fadeParams.FadeOutLength);
						}
					}
                    IMediaStream outStream = audioFilterBuilder.GetOutPutAudioStream();
					converter.SetInputStream(iAudioStreamIndex, outStream);
					if(!OSUtils.IsWindows)
					{
						if(outStream != null) Marshal.ReleaseComObject(outStream);
					}
					ISinkMediaStream sinkStream = converter.GetSinkStream(iAudioStreamIndex);
					converter.SetOutputStream(iAudioStreamIndex, sinkStream);
					if(!OSUtils.IsWindows)
					{
						if(sinkStream != null) Marshal.ReleaseComObject(sinkStream);
					}
				}

				converter.EndConfigConverterWorkTask();

                //Finally setup progress
                this.lastwparam = -1;

				//启动work task
				return converter.StartWorkTask();
			}
		}

		/// <summary>
		/// length of zero or less converts the whole timeline with no trimming.
		/// </summary>
		public int Start(double beginTime, double length)
		{
            return StartInternal(beginTime, length);
		}

		public int Start()
		{
			this.SetMediaInfoTime(0);
			// Zero clip length means every queued source is converted untrimmed.
			return this.StartInternal(0,0);
		}

		public int Pause()
		{
			return this.Interface.PauseWorkTask();
		}

		public int Resume()
		{
			return this.Interface.ResumeWorkTask();
		}

		public int Stop()
        {
            int ret = Interface.StopWorkTask();
            return ret;
		}

		/// <summary>
		/// Wraps converterPtr again on each read. Pause, Resume and Stop go through it, so they
		/// work only until Dispose clears the pointer.
		/// </summary>
		private IMediaConverterEx Interface
		{
			get
			{
				return (IMediaConverterEx)Marshal.GetObjectForIUnknown(converterPtr);
			}
		}

		public void SetMediaInfoTime(double mediaTime)
		{
		}

        #region Internal states
		/// <summary>
		/// null is stored as an empty string, and an empty value makes StartInternal skip output
		/// storage and file setup.
		/// </summary>
		public string OutputFile
		{
			get { return this.outputFile; }
			set
			{
                if (null == value)
                {
                    value = string.Empty;
                }
				if(value != this.outputFile)
                {
                    this.outputFile = value;
				}
			}
		}

		/// <summary>
		/// Replacing the storage does not dispose the previous one. Only the storage held at
		/// Dispose time is disposed.
		/// </summary>
		public IComDirectoryConsumer OutputStorage
		{
			get { return this.outputStorage; }
			set
			{
				if(value != this.outputStorage)
				{
					this.outputStorage = value;
				}
			}
		}
		/// <summary>
		/// Created on first read around the encode control current at that moment; counts and file
		/// names read through it come straight from the encoder.
		/// </summary>
		public SplitParams Split
		{
            get
			{
                if (null == split)
                {
                    split = new SplitParams(encodeCtrl);
                }
                return split;
			}
		}
		/// <summary>
		/// StartInternal reads this property, so the params exist after any start even if the
		/// caller never touched them.
		/// </summary>
		public EncoderParams EncodeParams
		{
			get
			{
                if (null == encParams)
                {
                    encParams = new EncoderParams(converter);
                }
                return encParams;			
			}
		}
		public SubPicTitleParams SubPicParams
		{
			get{
				if(this.subPicParams == null)
				{
					this.subPicParams = new SubPicTitleParams();
				}
				return this.subPicParams;
			}
		}
		public CFadeParams FadeParams
		{
			get{
				if(this.fadeParams == null)
				{
					this.fadeParams = new CFadeParams();
				}
				return this.fadeParams;
			}
		}
		
		/// <summary>
		/// 更新编码进度的时间间隔.
		/// </summary>
		public int ProgressInterval
		{
			get { return this.progressInterval; }
			set { this.progressInterval = value; }
		}
		/// <summary>
		/// 进度化改变
		/// </summary>
		public event MediaEncodeProgressEventHandler ProgressChanged
		{
			add
			{
				this.progressChanged += value;
			}
			remove
			{
				this.progressChanged -= value;
			}
		}
        #endregion

		#region fields
		/// <summary>
		/// Reference returned by CreateInstance; Interface and Dispose depend on it.
		/// </summary>
		private IntPtr		converterPtr = IntPtr.Zero;
        private IMediaConverterEx converter;
        private IDecMgrExBase decodeMgr;
        private IEncodeCtrlBase encodeCtrl;

		private SplitParams		split;
		private EncoderParams	encParams;
		private SubPicTitleParams  subPicParams;

		private string			outputFile;
		private IComDirectoryConsumer	outputStorage;

		/// <summary>
		/// The converter never clears this list, so a later start registers every queued source
		/// again.
		/// </summary>
		private List<Source>	sources = new List<Source>();

		private MediaEncodeProgressEventHandler	progressChanged;
        private ConverterCallback callback;

        private int progressInterval = 200;
		/// <summary>
		/// -1 lets the first engine position pass the increase check in ConverterCallback; it is
		/// reset just before the task starts.
		/// </summary>
		private Int64 lastwparam = -1;
		/// <summary>
		/// Seconds of clipped content summed over the sources, recomputed by each StartInternal and
		/// used as the progress divisor.
		/// </summary>
		private double totalLength;
		/// <summary>
		/// Highest percent reported so far; ConverterCallback compares new values against it.
		/// </summary>
		private int lastpercent;

		private CFadeParams		fadeParams;
		#endregion
	}

	/// <summary>
	/// 媒体编码的进度信息.
	/// </summary>
	public class MediaEncodeProgressEventArgs : System.ComponentModel.CancelEventArgs
	{
		//编码状态.
		private MediaEncodingStep step;
		//当前进度.
		private int percent;

		/// <summary>
		/// 媒体编码的进度信息构造.
		/// </summary>
		/// <param name="step">编码状态.</param>
		/// <param name="percent">当前进度.</param>
		public MediaEncodeProgressEventArgs(MediaEncodingStep step, int percent)
		{
			this.step = step;
			this.percent = percent;
		}

		/// <summary>
		/// 媒体编码的状态过程.
		/// </summary>
		public MediaEncodingStep Step
		{
			get
			{
				return this.step;
			}
		}
		/// <summary>
		/// 当前进度.
		/// </summary>
		public int Percent
		{
			get
			{
				return this.percent;
			}
		}
	}
}
