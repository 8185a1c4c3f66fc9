/*
 * Copies one media item from a source device to a destination device, re-encoding it first when
 * asked, and runs the re-encoding as a queued task. TransferMedia downloads the source into a
 * cache file or opens the device stream directly. When conversion is needed it calls
 * StartConvertFile, which registers a ConversionTaskItem with TaskManager, and waits for it; the
 * result is then written to the destination media. Progress from each stage is folded into one
 * percentage through the shared currentStep and stepCount fields. ConversionTaskItem drives a
 * converter through the CheckParams, InitConverter, Conversion and AddToItunes steps, blocking in
 * StartConverter until its nested ConvertProgressAgent reports completion, failure or
 * cancellation. In transaction mode the upload is left running and its stream is held in
 * uploadStream until the completion callback closes it.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Conversion;
using Syromex.Multimedia;
using Syromex.Multimedia.Interfaces;
using Syromex.Multimedia.Converter;


namespace MobileTrans
{
	/// <summary>
	/// List item that moves a media item and turns download, conversion and upload progress into
	/// one overall percentage for the shared transfer progress.
	/// </summary>
	public class TransferMediaListItem : TransferListItem
	{
		/// <summary>
		/// Item whose Step and FailToolTip record the outcome; TransferMedia derives its return
		/// value from this Step.
		/// </summary>
		protected TransferItem curItem;
		/// <summary>
		/// Number of stages in the current transfer: one for upload, plus one each for download and
		/// conversion.
		/// </summary>
		protected int stepCount;
		/// <summary>
		/// Stages already finished, used as the whole-stage offset when scaling progress.
		/// </summary>
		protected int currentStep;
		private IFileMedia uploadMedia;
		/// <summary>
		/// Set only in transaction mode, so the source stream stays open after TransferMedia
		/// returns and until the upload finishes.
		/// </summary>
		private Stream uploadStream;

		public TransferMediaListItem(int initialID, 
		                             IMobileDevice srcDevice, 
		                             IMobileDevice dstDevice, 
		                             IRootTransferTask rootTask)
			: base(initialID, srcDevice, dstDevice, rootTask)
		{
		}
		
		/// <summary>
		/// Returns false at once when a device is gone or the task is cancelled. Otherwise, in
		/// normal mode it blocks until the upload ends and returns true only when the item reached
		/// Finish. In transaction mode it returns after starting the write and is true unless the
		/// item already failed or was cancelled.
		/// </summary>
		protected bool TransferMedia(IMedia sourceMedia, IMedia destMedia, string sourcefileName, string destFileName, IMediaCapacitability destMediaMgr, bool needConvert, bool inTransaction)
		{
			// Check that both devices are still connected before any file is touched, so a removed
			// device fails the item without creating a cache file.
			if(null != rootTask)
            {
                if (!rootTask.IsDevicesOnline)
                {
                    Console.WriteLine("sourceDevice or destDevice is removed...");
                    PhoneTransferTrace.Log(string.Format("sourceDevice or destDevice is removed...")); 
                    curItem.Step = DetialStepStates.Failed;
                    return false;
                }
            }
			Stream srcStream = null;

			try
			{
				// A destination that implements IMobileAssignable receives the source object
				// before any data moves.
				IMobileAssignable mobileAssignable = destMedia as IMobileAssignable;
				if (null != mobileAssignable)
				{
					mobileAssignable.Assign(sourceMedia);
				}
				
				// Example: a transfer that downloads and converts ends with stepCount 3 (1 + 1 +
				// 1), so each stage covers a third of the overall bar.
				currentStep = 0;
				stepCount = 1;
				
				if (needConvert)
				{
					stepCount = stepCount + 1;
				}

				// open the media file as stream
				string cacheFilePath = string.Empty;
				if (null == srcStream)
				{
					stepCount = stepCount + 1;

					// The cache file is opened OpenOrCreate with read/write access, so the
					// download task can fill it and the same stream can later be read back for
					// upload.
					cacheFilePath = TransferUtils.GetCacheFile(rootTask.TransferCachePath, sourcefileName);
					srcStream = new FileStream(cacheFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
					// Read receives the cache stream as its target and returns a task to wait on,
					// or null.
					curTask = ((IFileMedia)sourceMedia).Read(srcStream, null, null);
					// A null task means the source offers no download task, so the device stream
					// is opened directly instead; when a conversion follows, it is copied into the
					// cache file first.
					if (null == curTask)
					{
						Stream deviceStream = ((IFileMedia)sourceMedia).Open(FileStreamAccess.Read, FileOptions.RandomAccess);
						if (needConvert)
						{
							// Conversion reads the cache file by path, so the device data must
							// land in that file; without conversion the device stream is uploaded
							// as is.
							deviceStream.CopyTo(srcStream);
							deviceStream.Close();
						}
						else
						{
							srcStream = deviceStream;
						}
						// The direct open counts as the finished download stage, so later progress
						// starts from this offset.
						currentStep = currentStep + 1;
					}
					else
					{
						curTask.ProgressChanged += new ProgressChangedEventHandler(OnMediaProgress);
						// Blocks until the download task ends; false means it did not complete.
						bool done = curTask.WaitDone();

						curTask = null;

						if (!done)
						{
							Console.WriteLine(string.Format("Media download failed source: {0}, cacheFilePath: {1}", ((IFileMedia)sourceMedia).Path, cacheFilePath));
							curItem.Step = DetialStepStates.Failed;
							curItem.FailToolTip = "INF_Transfer_Error_File";
							
							return false;
						}

						currentStep = currentStep + 1;
						// Rewind, because the download leaves the position at the end and the
						// upload reads from the current position.
						srcStream.Seek(0, SeekOrigin.Begin);
						
					}
					curTask = null;
				}

				if (needConvert && srcStream.CanRead)
				{
					// The converter opens the cache file by path, so this handle is released
					// first.
					srcStream.Close();
					srcStream = null;
					curItem.Step = DetialStepStates.Converting;
					// StartConvertFile starts the task and returns at once; WaitDone below does
					// the blocking, while progress flows through OnMediaProgress.
					ConversionTaskItem conversionItem = StartConvertFile(sourceMedia, cacheFilePath, destMediaMgr);
					curTask = conversionItem;
					curTask.ProgressChanged += new ProgressChangedEventHandler(OnMediaProgress);
					bool done = conversionItem.WaitDone();

					if (done)
					{
						currentStep = currentStep + 1;
						// After success the converted file replaces the cache file as upload
						// source, and its file name becomes the destination title.
						srcStream = File.OpenRead(conversionItem.OutputFileName);
						((IBaseMedia)destMedia).Title = Path.GetFileName(conversionItem.OutputFileName);
					}
					else
					{
						curTask = null;
						curItem.Step = DetialStepStates.Failed;
						curItem.FailToolTip = conversionItem.StateText;
						
						return false;
					}

					curTask = null;
				}
				// Cancellation is checked after download and conversion but before upload; the
				// finally block still runs and discards destination changes in normal mode.
				if(rootTask.IsCanceled)
				{
                    return false;
                }
				// CanRead is false for a stream that has been closed, so the upload is attempted
				// only on a usable stream.
				if (srcStream.CanRead)
				{
					uploadMedia = destMedia;
					// Holding the stream in the field keeps it open after return; in transaction
					// mode the finally block skips the close, and SafeUploadComplete closes it
					// later.
					if (inTransaction)
                    {
                        uploadStream = srcStream;
                    }

					if (!inTransaction )
					{
						curItem.Step = DetialStepStates.Uploading;
					}
					
					// curItem is passed as user state so the completion and progress handlers can
					// tell which item the callback is for.
					curTask = ((IFileMedia)destMedia).Write(srcStream, OnUploadCompleted, curItem);
					if (null != curTask)
					{
						curTask.ProgressChanged += new ProgressChangedEventHandler(OnUploadProgress);
					}
					
					// Only normal mode waits here; in transaction mode the Step is set later by
					// SafeUploadComplete when the write reports back.
					if (!inTransaction )
					{
						if (null != curTask)
						{
							curTask.WaitDone();
						}
						currentStep = currentStep + 1;
						curTask = null;
					}
				}
				else
				{
					Console.WriteLine(string.Format("Media file(cacheFilePath{0}) upload to dest is invalidate.", cacheFilePath));
					
					if (null != srcStream)
					{
						srcStream.Close();
						srcStream = null;
					}

                    CloseUploadStream();

					curItem.Step = DetialStepStates.Failed;
					curItem.FailToolTip = "INF_Transfer_Error_File";
				}
			}
			catch (Exception e)
			{
				// Any exception from download, conversion or upload fails the item and shows the
				// exception message as its tooltip.
				curItem.Step = DetialStepStates.Failed;
				curItem.FailToolTip = e.Message;
			}
			finally
			{
				// Normal mode owns the stream and discards destination changes unless the upload
				// finished. Transaction mode cleans up only after failure or cancellation, because
				// a running upload still needs the stream.
				if (!inTransaction)
				{
					if (null != srcStream)
					{
						srcStream.Close();
						srcStream.Dispose();
					}

					if (curItem.Step != DetialStepStates.Finish)
					{
						destMedia.RejectChanges();
					}
				}	
				else if (curItem.Step == DetialStepStates.Failed || curItem.Step == DetialStepStates.Cancelled)
				{
					destMedia.RejectChanges();
                    CloseUploadStream();
				}
			}

			if (!inTransaction)
			{
				// Normal mode needs proof of success, while transaction mode counts a
				// still-running upload as success.
				return curItem.Step == DetialStepStates.Finish;
			}
			
			return curItem.Step != DetialStepStates.Failed && curItem.Step != DetialStepStates.Cancelled;
			
		} // TransferMedia

		protected void OnMediaProgress(object sender, ProgressChangedEventArgs e)
		{
			// Integer arithmetic; example: stepCount 3, currentStep 1, download at 40% gives (100
			// + 40) / 3 = 46.
			int totalProgress = (currentStep * 100 + e.ProgressPercentage) / stepCount;
			
			OnSaveProgress(this, new ProgressChangedEventArgs(totalProgress, curItem));
		}
		
		protected void OnUploadProgress(object sender, ProgressChangedEventArgs e)
		{
			// Progress callbacks may carry a different item as user state; without one, the
			// current item is used.
			TransferItem item = null;
			
			if (null != e.UserState)
			{
				item = e.UserState as TransferItem;
			}
			else
			{
				item = curItem;
			}

			// Batch items are switched to Uploading here, as their progress arrives.
			if (item.IsBatch)
			{
				item.Step = DetialStepStates.Uploading;
			}
			
			// Same scaling as OnMediaProgress, so upload progress continues from the stages
			// already finished.
			int totalProgress = (currentStep * 100 + e.ProgressPercentage) / stepCount;
			
			OnSaveProgress(this, new ProgressChangedEventArgs(totalProgress, item));
		}

		protected void OnUploadCompleted(object sender, SyncCompletedEventArgs e)
		{
			// The completion callback may arrive on another thread, so the item state changes are
			// run on the main thread.
			InvokeOnMainThread(() =>
			{
				SafeUploadComplete(sender, e);
			});
		}
		
		private void SafeUploadComplete(object sender, SyncCompletedEventArgs e)
		{
			// Closing first releases a stream kept in transaction mode, whatever the result was.
			CloseUploadStream();
			
			TransferItem item = null;
			
			if (null != e.UserState)
			{
				item = e.UserState as TransferItem;
			}
			else
			{
				item = curItem;
			}
			
			switch (e.Result)
			{
				case SyncResult.Succeeded:
					item.Step = DetialStepStates.Finish;
					break;

				case SyncResult.Cancelled:
					item.Step = DetialStepStates.Cancelled;
					break;

				// Any result other than success or cancellation counts as failure and keeps the
				// reported error text.
				default:
					item.Step = DetialStepStates.Failed;
					item.FailToolTip = e.ErrorText;
					Console.WriteLine("Media uploadComplete with error: " + e.ErrorText + " and error code: " + e.ErrorCode);
					break;
			}

			if (item.IsBatch)
			{
				ShowProgressStep(1, true);
			}
		}

		/// <summary>
		/// Reads the field into a local, closes it and clears the field, so a second call does
		/// nothing.
		/// </summary>
		private void CloseUploadStream()
		{
			Stream uploadStream = this.uploadStream;
			if (null != uploadStream)
			{
				uploadStream.Close();
				this.uploadStream = null;
			}
		}

		/// <summary>
		/// Builds the conversion from the destination's encode parameters, writes output to the
		/// configured converter directory (created when missing), registers the task with
		/// TaskManager and starts it. It returns without waiting.
		/// </summary>
		public static ConversionTaskItem StartConvertFile(IMedia sourceMedia, string cacheFileName, IMediaCapacitability targetMediaCapacita)
		{
			IEncodeParams convParams = targetMediaCapacita.EncodeParams;
			IConvertSettings config = new ConvertSettings(convParams);
			config.OutputLocation = ZalrelinConfig.AppConfig.Converter.OutputDir;
            if (!Directory.Exists(config.OutputLocation))
            {
                Directory.CreateDirectory(config.OutputLocation);

            }
			// Uses the single-file constructor with no thumbnail; that constructor throws
			// ArgumentException when the settings ask for merging.
			ConversionTaskItem convItem = new ConversionTaskItem(sourceMedia.Title, cacheFileName, null, config);

            TaskManager.Instance.Tasks.Add(convItem);
			convItem.Start();

			return convItem;
		}

	} //end CLASS TransferMediaListItem
	
	//Audio and video CONVERSION
	public class ConversionTaskItem : MultiStepTaskItem<ConversionTaskItem, ConversionTaskStep>
	{
		/// <summary>
		/// Task type name passed to the base by every constructor except the XML one.
		/// </summary>
		private const string ConversionTaskType = "Conversion";

		/// <summary>
		/// Created by InitConverter and cleared by DisposeConverter; null outside a conversion run.
		/// </summary>
		private IRemoteMediaConverter converter;
		private String[] inputFiles;
		private Stream inputStream;
		private IMedia inputMedia;
		private String outputFileName;
		private ConvertSettings convertSettings;
		/// <summary>
		/// Created at the start of each StartConverter run and set by OnConvertCompleted or
		/// StopConversion to end the wait; it is null between runs, so every setter checks for null
		/// first.
		/// </summary>
		private System.Threading.AutoResetEvent convertDoneEvent;
		/// <summary>
		/// Set when OnWork starts; CalcRemainingTime measures elapsed time from it.
		/// </summary>
		private DateTime startTime;
		private String thumbnailFile;
		/// <summary>
		/// Result of the last DoConvert; IsConversionOk also requires the output file to exist.
		/// </summary>
		private bool convertOk;
		/// <summary>
		/// Only NoEnoughSpace is set here, by CheckDiskSpace; StateText reads it to pick the
		/// failure message.
		/// </summary>
		private ConversionTaskErrorReason errorReason;
		private static System.Drawing.Bitmap copyrightWatermark;

		/// <summary>
		/// A static constructor runs once, before first use of the type, so the conversion
		/// scheduler is registered before any conversion task is added.
		/// </summary>
		static ConversionTaskItem()
		{
			// add conversion scheduler for TaskManager
			TaskManager.Instance.AddScheduler(ConversionTaskScheduler.Instance);
		}

		/// <summary>
		/// 一般视音频文件转换任务实例
		/// </summary>
		/// <param name="name">任务名称</param>
		/// <param name="inputFile">输入媒体文件</param>
		/// <param name="thumbFile">预览图片文件，如果不需要截图，传入空</param>
		/// <param name="convertSettings">转码参数设置对象</param>
		public ConversionTaskItem(string name, 
									String inputFile, 
									String thumbFile,
									IConvertSettings convertSettings)
			: base(name, ConversionTaskType)
		{
			inputFiles = new string[] { inputFile };
			thumbnailFile = thumbFile;
			// convertSettings must be assigned before GenerateOutputFileName, which reads its
			// EncodeParams for the resolution suffix.
			this.convertSettings = new ConvertSettings(convertSettings);
			IEncodeParams encodeParams = convertSettings.EncodeParams;
			if (!convertSettings.Merge)
			{
				// The output is named after the input file; merge settings are rejected because
				// one file cannot be merged.
				outputFileName = GenerateOutputFileName(convertSettings.OutputLocation, Path.GetFileName(inputFile), encodeParams.FormatExt);
			}
			else
			{
				throw new ArgumentException("argument 'inputFiles' error.");
			}
		}
			
		/// <summary>
		/// 合并视音频文件转换任务实例
		/// </summary>
		/// <param name="name">任务名称</param>
		/// <param name="inputFiles">输入媒体文件组</param>
		/// <param name="thumbFile">预览图片文件，如果不需要截图，传入空</param>
		/// <param name="convertSettings">转码参数设置对象</param>
		public ConversionTaskItem(string name,
									String[] inputFiles,
									String thumbFile,
									IConvertSettings convertSettings)
			: base(name, ConversionTaskType)
		{
			this.inputFiles = inputFiles;
			thumbnailFile = thumbFile;
			this.convertSettings = new ConvertSettings(convertSettings);
			IEncodeParams encodeParams = convertSettings.EncodeParams;
			// Merged output is named from MergedFilename; without merging, exactly one input file
			// is accepted, and any other count throws.
			if (convertSettings.Merge)
			{
				outputFileName = GenerateOutputFileName(convertSettings.OutputLocation, convertSettings.MergedFilename, encodeParams.FormatExt);
			}
			else if (inputFiles.Length == 1)
			{
				outputFileName = GenerateOutputFileName(convertSettings.OutputLocation, inputFiles[0], encodeParams.FormatExt);
			}
			else
			{
				throw new ArgumentException("argument 'inputFiles' error.");
			}
		}
		
		/// <summary>
		/// 一般视音频文件转换任务实例
		/// </summary>
		/// <param name="inputMedia">输入媒体文件IMedia类</param>
        /// <param name="inputStream">输入媒体文件数据流</param>
		/// <param name="thumbFile">预览图片文件名称，如果不需要截图，传入空</param>
		/// <param name="convertSettings">转码参数设置对象</param>
		public ConversionTaskItem(IMedia inputMedia,
									Stream inputStream,
									String thumbFile,
									IConvertSettings convertSettings)
			: base(inputMedia.Title, ConversionTaskType)
		{
			this.inputMedia = inputMedia;
			this.inputStream = inputStream;
			thumbnailFile = thumbFile;
			this.convertSettings = new ConvertSettings(convertSettings);
			IEncodeParams encodeParams = convertSettings.EncodeParams;
			// Without merging, the output is named after the media title, and inputMedia must be
			// non-null.
			if (convertSettings.Merge)
			{
				outputFileName = GenerateOutputFileName(convertSettings.OutputLocation, convertSettings.MergedFilename, encodeParams.FormatExt);
			}
			else if (null != inputMedia)
			{
				outputFileName = GenerateOutputFileName(convertSettings.OutputLocation, inputMedia.Title, encodeParams.FormatExt);
			}
			else
			{
				throw new ArgumentException("argument 'inputFiles' error.");
			}
		}

		public ConversionTaskItem(System.Xml.XmlElement node)
			: base(node)
		{
		}

        #region 转换任务属性

        public bool IsConversionOk
        {
            get
            {
                // Needs both a successful conversion and an output file still on disk.
                return convertOk && File.Exists(outputFileName);
            }
        }

        public override bool CanPause
        {
            get
            {
                // While running, the converter steps can pause, and adding to the library cannot;
                // every other case is left to the base rule.
                if (State == TaskState.Running)
                {
                    switch (TaskStep)
                    {
                        case ConversionTaskStep.AddToItunes:
                            return false;
                        
                        case ConversionTaskStep.CheckParams:
                        case ConversionTaskStep.InitConverter:
                        case ConversionTaskStep.Conversion:
                            return true;
                        
                        case ConversionTaskStep.None:
                        default:
                            // Cannot pause
                            break;
                    }
                }

                return base.CanPause;
            }
        }

        public override string StateText
        {
            get
            {
                switch (State)
                {
                    case TaskState.None:
                    case TaskState.Waiting:
                        return "Waiting for convert.";

                    case TaskState.Running:
                        switch (TaskStep)
                        {
                            case ConversionTaskStep.Conversion:
                                // for some special audio files no progress event is sent, 
                                // so if no data is sent back the text stays "Starting convert..."
                                if (NewStepProgressChanged)
                                {
                                    // Text appears only after the Conversion step has reported
                                    // progress; the extension is shown without its leading dot, so
                                    // ".mp4" shows as "mp4".
                                    return string.Format("Converting to {0}...", convertSettings.EncodeParams.FormatExt.TrimStart(new char[] { '.' }));
                                }
                                else
                                {
                                    return "Starting convert...";
                                }

                            case ConversionTaskStep.AddToItunes:
                                return "Adding to iTunes...";
                            
                            case ConversionTaskStep.None:
                            default:
                                return "Starting convert...";
                        }

                    case TaskState.Failed:
                        switch (TaskStep)
                        {
                            case ConversionTaskStep.CheckParams:
                                return "Conversion params error.";
                            
                            case ConversionTaskStep.InitConverter:
                                return "Fail to start convert.";
                            
                            case ConversionTaskStep.Conversion:
                                if (errorReason == ConversionTaskErrorReason.NoEnoughSpace)
                                {
                                    return "No enough free space.";
                                }
                                break;
                            
                            case ConversionTaskStep.AddToItunes:
                                return "Fail to add iTunes.";
                        }

                        // Used for a failed Conversion step without a disk-space reason and for
                        // failures in any other step.
                        return string.Format("Fail convert to {0}.", convertSettings.EncodeParams.FormatExt.TrimStart(new char[] { '.' }));

                    default:
                        return base.StateText;
                }
            }
        }
		
		public String[] InputFiles
		{
			get
			{
				return inputFiles;
			}
		}
		
		/// <summary>
		/// Gets the convert settings.
		/// </summary>
		/// <returns>The convert settings.</returns>
		public IConvertSettings ConvertSettings
		{
			get
			{
				return convertSettings;
			}
		}
		
		
		/// <summary>
        /// 输出文件全名
		/// </summary>
		/// <returns>The file name.</returns>
		public string OutputFileName
		{
			get
			{
				return outputFileName;
			}
		}
	
		public string OutputFormatEx
		{
			get
			{
				return convertSettings.EncodeParams.FormatExt;
			}
		}

		public string ThumbnailFileName
		{
			get
			{
				return thumbnailFile;
			}
		}

		public static System.Drawing.Bitmap CopyrightWatermark
		{
			get
			{
				return copyrightWatermark;
			}
			set
			{
				copyrightWatermark = value;
			}
		} // CopyrightWatermark

		public ConversionTaskErrorReason ErrorReason
		{
			get
			{
				return errorReason;
			}
		}

        /// <summary>
        /// 判断输入的文件名是否是转换任务的输入文件
        /// </summary>
        /// <param name="fileName">目标文件名</param>
        /// <returns>是返回<b>true</b>,否返回<b>false</b></returns>
        public bool IsInputFile(string fileName)
		{
			// The comparison ignores case, so "A.MOV" matches "a.mov".
			return Array.Exists<String>(inputFiles, (item) => String.Compare(item, fileName, true) == 0);
		}

		/// <summary>
		/// Example: dir "/out", fileName "clip.avi", width 320, height 240, fileExt "mp4" gives
		/// "/out/clip_320x240.mp4"; an extension that already starts with a dot is appended as is.
		/// A risky directory is replaced by the temp path, and a risky name by the Base64 of its
		/// UTF-16 bytes. Only a name without risk is copied into the task Name.
		/// </summary>
		private string GenerateOutputFileName(string dir, string fileName, string fileExt)
		{
            if (ZALRELIN.Common.Utils.CheckFileNameHasRisk(dir))
            {
                dir = Path.GetTempPath();
            }

			string name = Path.GetFileNameWithoutExtension(fileName);
			bool hasRisk = ZALRELIN.Common.Utils.CheckFileNameHasRisk(name);
			if (hasRisk)
			{
				name = Convert.ToBase64String(Encoding.Unicode.GetBytes(name));
			}

			if (convertSettings.EncodeParams.VideoWidth > 0 && convertSettings.EncodeParams.VideoHeight > 0)
			{
				name += String.Format("_{0}x{1}", convertSettings.EncodeParams.VideoWidth, convertSettings.EncodeParams.VideoHeight);
			}
			
			if (!string.IsNullOrEmpty(fileExt) && fileExt.Length > 0 && fileExt[0] != '.')
			{
				name = name + "." + fileExt;
			}
			else
			{
				name += fileExt;
			}
			
			if (!hasRisk)
			{
				Name = name;
			}

			return Path.Combine(dir, name);
		}

		#endregion

		#region 转换任务操作

		/// <summary>
		/// Stops and releases the converter only on explicit disposal, then lets the base release
		/// its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeConverter();
			}

			base.Dispose(disposing);
			
		}



		//禁止DisposeConverter()在ConvertProgressAgent.OnProgress回调中被调用，否则会因不可预期的异常导致卡死
		private void DisposeConverter()
		{
			if (null != converter)
			{
				IRemoteMediaConverter converter = this.converter;

				try
				{
					Console.WriteLine("DisposeConverter");
					converter.Stop(); //must in the end of onwork trigger, else remote converter will colsed but onwork continue(error message)
					System.Threading.Thread.Sleep(2000);
					converter.Progress = null;
					this.converter = null;
				}
				catch (Exception ex)
				{

				}
			}
		}

		public override bool Load(XmlElement node)
		{
			bool isOk = base.Load(node);

			// InputFiles is stored as one semicolon-separated attribute and split back into the
			// array here.
			inputFiles = node.GetAttribute("InputFiles").Split(';');
			thumbnailFile = node.GetAttribute("ThumbnailFile");
			outputFileName = node.GetAttribute("OutputFileName");
			// Enum.Parse throws when the attribute is empty or not a member name.
			errorReason = (ConversionTaskErrorReason)Enum.Parse(typeof(ConversionTaskErrorReason), node.GetAttribute("ErrorReason"));
			{
				// Without a ConvertSettings child element the load reports failure, while the
				// other fields stay loaded.
				XmlElement childNode = FindChildNode(node, "ConvertSettings");
				if (null != childNode)
				{
					convertSettings = new ConvertSettings(childNode);
				}
				else
				{
					isOk = false;
				}
			}
			
			return isOk;
		}
		
		/// <summary>
		/// Compares names case-sensitively and keeps looping, so the last matching child wins;
		/// returns null when none matches.
		/// </summary>
		private XmlElement FindChildNode(XmlElement node, string childNodeName)
		{
			Console.WriteLine("FindChildNode name {0} in node {1}...", childNodeName, node.ToString());
			
			XmlElement foundNode = null;
			
			foreach (XmlElement child in node)
			{
				if (child.Name.Equals(childNodeName))
				{
					foundNode = child;
				}
			}
			
			return foundNode;
		}

		public override bool Save(XmlElement node)
		{
			return false;
		}
		
		public override void Start(TaskExecuteMode execMode, object args)
		{
			base.Start(execMode, args);
		}

		/// <summary>
		/// Creates the output directory, then picks a free file name. Example: if "/out/clip.mp4"
		/// exists it tries "/out/clip(1).mp4", then "(2)", and so on. The task Name is set to the
		/// final file name.
		/// </summary>
		protected override void Initialize(object args)
		{
			base.Initialize(args);
			
			DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(outputFileName));
			if (!dir.Exists)
			{
				dir.Create();
			}
			int nNameIndex = 1;
			string newName = outputFileName;
			string path = Path.GetDirectoryName(outputFileName);
			string fileNameWithoutExt = Path.GetFileNameWithoutExtension(outputFileName);
			string ext = ConvertSettings.EncodeParams.FormatExt;
			// Drops the leading dot, because the rename pattern below adds its own.
			if (!string.IsNullOrEmpty(ext) && ext.Length > 1 && ext[0] == '.')
			{
				ext = ext.Remove(0, 1);
			}
			while (File.Exists(newName))
			{
				// auto rename
				newName = Path.Combine(path, string.Format("{0}({1}).{2}", fileNameWithoutExt, nNameIndex, ext));
				nNameIndex++;
			}
			
			outputFileName = newName;
			//RENAME the item to compatible
			Name = Path.GetFileName(outputFileName);
		}
		
		/// <summary>
		/// Requires a container code and at least one encoder. An enabled video encoder needs a
		/// frame rate and bitrate; an enabled audio encoder needs a sample rate, bitrate and
		/// channel count. Any zero fails the check.
		/// </summary>
		private bool CheckEncoderParams(IEncodeParams source)
		{
			if (source.FileFourCC == 0)
				return false;

			if (source.VideoEncoder == 0 && source.AudioEncoder == 0)
				return false;

			// 视频参数无效
			if (source.VideoEncoder != 0)
			{
				if (source.FrameRate == 0 || source.VideoBitrate == 0)
				{
					return false;
				}
			}

			// 音频参数无效
			if (source.AudioEncoder != 0)
			{
				if (source.SampleRate == 0 || source.AudioBitrate == 0 || source.Channel == 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns Size.Empty when there is no converter, no source, or the first source has no
		/// video info.
		/// </summary>
		private System.Drawing.Size GetFirstSourceSize(IRemoteMediaConverter converter)
		{
			if (null != converter)
			{
				if (converter.Sources.Count > 0)
				{
					IConvertSource source = converter.Sources[0];
					IMediaVideoInfo videoInfo = source.VideoInfo;
					if (null != videoInfo)
					{
						return new System.Drawing.Size(videoInfo.Width, videoInfo.Height);
					}
				}
			}

			return System.Drawing.Size.Empty;
		}

		/// <summary>
		/// Copies the settings into the converter's encoder. A zero encoder disables that stream,
		/// and each max bitrate is twice the target, so a 1000 video bitrate allows 2000.
		/// KeepOriginalResolution reads the first source's size, so the sources must be added
		/// first, as InitConverter does.
		/// </summary>
		private void InitEncodeParams(IMediaEncodeParams encodeParams, IEncodeParams source)
		{
			encodeParams.FileFourCC = source.FileFourCC;
			encodeParams.UseTwoPass = false;
			encodeParams.DisableVideo = source.VideoEncoder == 0;

			if (source.VideoEncoder != 0)
			{
				IVideoEncodeParams videoParams = encodeParams.VideoEncodeParams;
				videoParams.FourCC = source.VideoEncoder;
				videoParams.FrameRate = source.FrameRate;
				videoParams.Compression = MakeFourCC('Y', 'V', '1', '2');
				videoParams.BitsDepth = 12;
				videoParams.Bitrate = source.VideoBitrate;
				if (source.KeepOriginalResolution)
				{
					System.Drawing.Size size = GetFirstSourceSize(converter);
					videoParams.Width = size.Width;
					videoParams.Height = size.Height;
				}
				else
				{
					videoParams.Width = source.VideoWidth;
					videoParams.Height = source.VideoHeight;
				}
				

				videoParams.InterpolationMode = (VideoInterpolationMode)source.Interpolation;
				videoParams.ZoomMode = (VideoZoomMode)source.ResizeStyle;
				videoParams.Norm = (TVNorm)source.TVNorm;
				videoParams.MpegFormat = (MPEGFormat)source.MPEGFormat;
				videoParams.UseVBR = source.VideoVBR;
				videoParams.MaxBitrate = source.VideoBitrate * 2;
				videoParams.Aspect = Syromex.Multimedia.AspectRatio.UI; // UI
				videoParams.FieldEnc = false;
			}

			encodeParams.DisableAudio = source.AudioEncoder == 0;
			if (source.AudioEncoder != 0)
			{
				IAudioEncodeParams audioParams = encodeParams.AudioEncodeParams;
				audioParams.FourCC = source.AudioEncoder;
				audioParams.SampleRate = source.SampleRate;
				audioParams.Bitrate = source.AudioBitrate;
				audioParams.Channels = source.Channel;
				audioParams.UseVBR = source.AudioVBR;
				audioParams.MaxBitrate = source.AudioBitrate * 2;
				audioParams.BitsPerSample = 16;
			}
		}

		/// <summary>
		/// The agent is attached before the sources are added, and the encode parameters are set
		/// last because original-resolution output needs the first source.
		/// </summary>
		private void InitConverter()
		{
			converter = new RemoteMediaConverter();
			converter.Progress = new ConvertProgressAgent(this);
			converter.OutputFile = outputFileName;

			double timeLength = 0.0;
			if (null != inputFiles)
			{
				foreach (string inputFile in inputFiles)
				{
					// Each source starts at the running total of the earlier lengths; with inputs
					// of 30 and 45 time units, the second starts at 30 and the total is 75.
					IConvertSource convertSource = converter.Sources.Add(inputFile, Syromex.Multimedia.DEC_MODEL.FFDECODER, timeLength);
					timeLength += convertSource.TimeLength;
				}    
			}
			
			if(null != inputMedia)
			{
				IConvertSource source = converter.Sources.Add(Path.GetFileName(((IFileMedia)inputMedia).Path), Syromex.Multimedia.DEC_MODEL.IStreamSource, timeLength);
				timeLength += source.TimeLength;
			}
			
			IMediaEncodeParams encodeParams = converter.EncodeParams;
			InitEncodeParams(encodeParams, convertSettings.EncodeParams);
		}
		
		/// <summary>
		/// Looks for a running process named "RemoteConverter"; if the lookup throws a
		/// COMException, it reports the converter as not alive.
		/// </summary>
		private bool CheckConverterAlive()
		{
			bool isAlive = false;
			try
			{
				Process[] processes = Process.GetProcessesByName("RemoteConverter");
				if (processes.Length > 0)
					isAlive = true;
			}
			catch (System.Runtime.InteropServices.COMException )
			{
				//EnumProcessesByName may raise exception!
			}

			return isAlive;
		}

		/// <summary>
		/// Fails the task with NoEnoughSpace when the output drive has less free space than the
		/// encoder's estimate, or less than 1024 * 1024 = 1,048,576 bytes.
		/// </summary>
		private void CheckDiskSpace()
		{
			if (null != converter)
			{
				try
				{
					DriveInfo drive = new DriveInfo(Path.GetPathRoot(outputFileName));
					if (drive.AvailableFreeSpace < converter.EncodeParams.EstimateDiskSpace)
					{
						errorReason = ConversionTaskErrorReason.NoEnoughSpace;
						Failed();
					}
					else
					{
						if (drive.AvailableFreeSpace < 1024 * 1024)
						{
							errorReason = ConversionTaskErrorReason.NoEnoughSpace;
							Failed();
						}
					}
				}
				catch (System.Exception e)
				{
				}
			}
		}

		/// <summary>
		/// Blocks until the progress agent or StopConversion sets the event. Every 10 s without a
		/// signal it checks the converter process; if the process is gone and 2 more seconds pass,
		/// the task fails. Returns true only if the task is still Running afterwards.
		/// </summary>
		private bool StartConverter()
		{
			convertDoneEvent = new System.Threading.AutoResetEvent(false);
			int retCode = converter.Start();
			if (retCode == 0)
			{
				bool isFinished;
				
				do
				{
					isFinished = convertDoneEvent.WaitOne(10000);// time-out 10 sec
					if (!isFinished)
					{
						// Resolve: 卡死在WaitOne，其他设备连入引起比较长时间的卡死状态
						bool isConvAlive = CheckConverterAlive();
						if (!isConvAlive)
						{
							//wait another last 2 seconds to confirm
							isFinished = convertDoneEvent.WaitOne(2000);
							if (!isFinished)
							{
								Failed();
								convertDoneEvent.Set();
								isFinished = true;
							}
						}
					}
				} while (!isFinished);
			}
			else
			{
				Failed();
			}
			
			//close the event handle while the consvert done.
			if (convertDoneEvent != null)
			{
				convertDoneEvent.Close();
				convertDoneEvent = null;
			}

			// After cancel or stop the agent is detached before Stop, so no more progress reaches
			// this task; other outcomes release the converter, and a failure rechecks disk space
			// to record the reason.
			if (IsCancelled || IsStopped)
			{
				/* when convert cancelled progress event is invalided. so set the progress to null here. */
                converter.Progress = null;
				converter.Stop();
			}
			else
			{
				DisposeConverter();
				if (IsFailed)
				{
					CheckDiskSpace();
				}
			}

			return State == TaskState.Running;

		} // StartConverter
		
		/// <summary>
		/// TaskStep is set before each phase so StateText and CanPause report the current phase. An
		/// existing converter is released before a new one is built. A failed or cancelled run
		/// deletes the partial output file.
		/// </summary>
		private bool DoConvert()
		{
			bool isOk = false;
			convertOk = false;
			TaskStep = ConversionTaskStep.CheckParams;
			if (CheckEncoderParams(convertSettings.EncodeParams))
			{
				try
				{
					TaskStep = ConversionTaskStep.InitConverter;
					DisposeConverter();
					InitConverter();
					
					TaskStep = ConversionTaskStep.Conversion;
					CheckDiskSpace();
					isOk = StartConverter();
					convertOk = isOk;
					//if convert failed or cancelled , try to remove the out put file.
					if (!isOk || IsCancelled)
					{
						try
						{
							File.Delete(outputFileName);
						}
						catch { }
					}
				}
				catch (Exception)
				{
					Failed();
				}
			}
			else
			{
				Failed();
			}
			
			return isOk;
		}

		private void DoAddToITunesLib()
		{
			if (convertSettings.AddToITunes && !string.IsNullOrEmpty(outputFileName))
			{
			}
		}
		
		/// <summary>
		/// The switch resumes from the stored step, so a task reloaded in any converter step
		/// restarts the whole conversion; success falls into the AddToItunes step.
		/// </summary>
		protected override void OnWork(object args)
		{
			startTime = System.DateTime.Now;

			switch (TaskStep)
			{
				case ConversionTaskStep.None:
				case ConversionTaskStep.CheckParams:
				case ConversionTaskStep.InitConverter:
				case ConversionTaskStep.Conversion:
					if (DoConvert())
					{
						goto case ConversionTaskStep.AddToItunes;
					}
					break;
					
				case ConversionTaskStep.AddToItunes:
					if (State == TaskState.Running)
					{
						DoAddToITunesLib();
					}
					break;
			}
		}
		
		/// <summary>
		/// Estimates time left from the average rate so far; example: 25% after 60 s is 25/60 % per
		/// second, leaving 75 / (25/60) = 180 s. Returns TimeSpan.MaxValue while no estimate is
		/// possible.
		/// </summary>
		public TimeSpan CalcRemainingTime()
		{
			if (TaskStep == ConversionTaskStep.Conversion)
			{
				if (ProgressPercentage > 0)
				{
					if (startTime != default(DateTime))
					{
						DateTime now = System.DateTime.Now;
						TimeSpan elapsed = now.Subtract(startTime);
						double totalSeconds = elapsed.TotalSeconds;
						return TimeSpan.FromSeconds((100 - ProgressPercentage) / (ProgressPercentage / totalSeconds));
					}
				}
			}

			return TimeSpan.MaxValue;
		}
		
		protected override void OnProgressChanged(CancelableTaskProgressChangedEventArgs e)
		{
			base.OnProgressChanged(e);

			// Setting Cancel makes ConvertProgressAgent return 1, which asks the converter to
			// stop.
			if (IsFailed || IsStopped)
			{
				e.Cancel = true;
			}
		}
		
		protected override void OnCompleted(TaskCompletedEventArgs e)
		{
			base.OnCompleted(e);
			
			if (e.CompletedState == TaskState.Finished)
			{
				// when transfer completed, if remove source file option is settled, the delete operation
				// must NOT be under the conversion task because of the output file name is not NEW, it's same as 
				// the source meda file name. as the result is converter can NOT open the source file so conversion will be canceled
				if (!convertSettings.Merge && convertSettings.DeleteOriginalFile)
				{
					// Waits 1 s, then tries each delete up to three times, 2 s apart, and gives up
					// silently.
					Thread.Sleep(1000);
					foreach (string inputFile in inputFiles)
					{
						int retry = 3;
						do
						{
							try
							{
								File.Delete(inputFile); //runtime exception if no file at the specified location
								break;
							}
							catch (Exception)
							{
							}
							retry--;
							Thread.Sleep(2000);
						}while (retry > 0);
					}
				}
				
				if (convertSettings.OpenFolderOnComplete)
				{
					// Opens the output directory through the platform's shared workspace.
					MonoMac.AppKit.NSWorkspace.SharedWorkspace.OpenUrl(MonoMac.Foundation.NSUrl.FromFilename(convertSettings.OutputLocation));
				}
			}
		}
		
		private void OnConvertCompleted(bool succeeded)
		{
			// Releases the wait in StartConverter; the event is null outside a conversion run.
			if (null != convertDoneEvent)
			{
				convertDoneEvent.Set();
			}
		}
		
		public Syromex.Multimedia.IMarshalBitmapData GetPreviewImage(System.Drawing.Size imageSize)
		{
			return null;
		}
		
		public override void Pause()
		{
			// The converter is paused only while a conversion is running, before the base changes
			// the state.
			if (State == TaskState.Running && null != converter)
			{
				converter.Pause();
			}
			
			base.Pause();
		}
		
		public override void Resume()
		{
			TaskState oldState = State;
			base.Resume();

			// The converter is resumed only when the base call actually moved the task into
			// Running.
			if ((oldState != State) && (State == TaskState.Running)
				&& null != converter)
			{
				converter.Resume();
			}
		}

		public override void RestartResume()
		{
			base.RestartResume();
		}
		
		/// <summary>
		/// Wakes StartConverter; it then sees the cancelled or stopped state and stops the
		/// converter itself.
		/// </summary>
		private void StopConversion()
		{
			if (null != convertDoneEvent)
			{
				convertDoneEvent.Set();
			}
		}
		
		public override void Cancel()
		{
			base.Cancel();

			StopConversion();
		}

		public override void Stop()
		{
			base.Stop();

			StopConversion();
		}

		#endregion

		/// <summary>
		/// Packs four characters with ch0 in the lowest byte; example: 'A','B','C','D' gives
		/// 0x44434241.
		/// </summary>
		public static uint MakeFourCC(char ch0, char ch1, char ch2, char ch3)
		{
			uint retCode = (uint)(
								Convert.ToUInt32(ch0) | Convert.ToUInt32(ch1) << 8
								| Convert.ToUInt32(ch2) << 16 | Convert.ToUInt32(ch3) << 24
							);
			return retCode;
		}
        /// <summary>
        /// 转换过程进度监视类
        /// </summary>
		public class ConvertProgressAgent : IMediaConvertProgress
		{
			/// <summary>
			/// Task that receives the progress and end-of-run reports forwarded by this agent.
			/// </summary>
			private ConversionTaskItem owner;
			
			public ConvertProgressAgent(ConversionTaskItem owner)
			{
				this.owner = owner;
			}

			int IMediaConvertProgress.OnProgress(Syromex.Multimedia.MediaEncodingStep step, int progress, int progressMax)
			{
				int stop = 0;
				switch (step)
				{
					case Syromex.Multimedia.MediaEncodingStep.Encoding:
					case Syromex.Multimedia.MediaEncodingStep.Merging:
						{
							// Scales the converter's count to a percentage; example: 300 of 1200
							// gives 25.
							var e = new CancelableTaskProgressChangedEventArgs(
								progress * 100 / progressMax, //Video encoding progress, from 0~progressMax
								null);

							owner.OnProgressChanged(e);
							if (e.Cancel)
							{
								stop = 1;
							}
						}
						break;
						
					case Syromex.Multimedia.MediaEncodingStep.Failed:
						// Marks failure before releasing StartConverter's wait, so the wait loop
						// sees the failed state.
						owner.Failed();
						owner.OnConvertCompleted(false);
						break;
					
					case Syromex.Multimedia.MediaEncodingStep.Cancel:
					case Syromex.Multimedia.MediaEncodingStep.Stopped:
						// Requests the Cancelled state and then releases the wait in
						// StartConverter.
						owner.RequestedState = TaskState.Cancelled;
						owner.OnConvertCompleted(false);
						break;
						
					case Syromex.Multimedia.MediaEncodingStep.Completed:
						owner.OnConvertCompleted(true);
						break;
						
					default:
						break;
				}
				return stop; //return 1 will stop convert
			}
		}
	}
}
