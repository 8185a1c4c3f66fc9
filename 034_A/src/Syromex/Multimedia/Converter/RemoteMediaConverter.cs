/*
 * Builds a media conversion job that can be hosted as a COM object.
 * RemoteMediaConverterHelper.CreateInstance returns either a COM-created converter or a local
 * RemoteMediaConverter. The converter keeps its settings in helper objects (encode, split,
 * sources, subtitles, fade, watermark, preview), and each helper holds a back-reference to it.
 * Start throws away any previous MediaConverter, builds a new one from those settings and begins
 * encoding; Pause, Resume and Stop forward to it. Progress events from the inner converter pass
 * through ConvertProgress, which limits how often the client callback is called and turns an
 * S_FALSE reply or a COM failure into cancellation.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using FILETIME = System.Runtime.InteropServices.FILETIME;
using Syromex;
using Syromex.COM;
using ZALRELIN.Common;

namespace Syromex.Multimedia.Converter
{
	public static class RemoteMediaConverterHelper
	{
		/// <summary>
		/// On Windows this returns a CoRemoteMediaConverter cast to the interface. Otherwise it
		/// calls MediaUtils.Init first and returns an in-process RemoteMediaConverter.
		/// </summary>
		public static IRemoteMediaConverter CreateInstance()
		{
			if (OSUtils.IsWindows)
				return (IRemoteMediaConverter)new CoRemoteMediaConverter();
			else
			{
				MediaUtils.Init(string.Empty);
				return new RemoteMediaConverter();
			}
		}
	}
	
	[ComVisible(true)]
	[StructLayout(LayoutKind.Sequential)]
	public struct EncodeClipTime
	{
		/// <summary>
		/// Start and Length are passed unchanged to MediaConverter.Start(start, length). A Length
		/// of zero or less, including the default struct, makes StartInternal convert the whole
		/// input.
		/// </summary>
		public double Start;
		public double Length;

		public EncodeClipTime(double start, double length)
		{
			this.Start = start;
			this.Length = length;
		}
	}

	[ComVisible(true), ClassInterface(ClassInterfaceType.None),
	Guid("BC563F1F-364E-42EE-A121-A3B14A849B57"),
	ProgId("Syromex.Multimedia.RemoteMediaConverter2")]
	public class RemoteMediaConverter : ComObject, IRemoteMediaConverter, IMediaConvertControl
	{
		/// <summary>
		/// Returned by Pause, Resume and Stop when no inner converter has been built yet, that is,
		/// before the first Start.
		/// </summary>
		private const int E_FAIL = unchecked((int)0x80004005);
		
		string outputFile;
		IComDirectoryConsumer outputStorage;
		/// <summary>
		/// Null until InitConverter runs. It is rebuilt on every Start and released through
		/// DisposeConverter.
		/// </summary>
		MediaConverter converter;
		ConvertProgress progress;
		MediaEncodeParams mediaEncodeParams;
		EncodeClipTime clipTime;
		SplitParams splitParams;
		ConvertSourceList sourceList;
		Watermark watermark;
		SubPicParams subPicParams;
		ConverterPreview converterPreview;
		FadeParams fadeParams;


		public RemoteMediaConverter()
		{
			// Matches the SingleUse connection type that RegisterFactory passes when it registers
			// the class factory.
			connectionType = ComRegistrationConnectionType.SingleUse;

			mediaEncodeParams = new MediaEncodeParams(this);
			clipTime = new EncodeClipTime();
			splitParams = new SplitParams(this);
			sourceList = new ConvertSourceList(this);
			watermark = new Watermark();
			converterPreview = new ConverterPreview();
			// ConvertProgress locks on this same preview object around client callbacks, so the
			// preview must be created before the progress object.
			progress = new ConvertProgress(converterPreview);
			subPicParams = new SubPicParams(this);
			fadeParams = new FadeParams(this);
		}

		/// <summary>
		/// The client callback is dropped first, so progress events raised while the inner
		/// converter is disposed are ignored. Then the converter, output storage, watermark,
		/// preview and every listed source are released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (progress != null)
				progress.Dispose();

			DisposeConverter();

			COMHelper.DisposeComObject(outputStorage);
			outputStorage = null;

			watermark.Dispose();
			if (converterPreview != null) converterPreview.Dispose();

			foreach (ConvertSource source in sourceList)
				source.Dispose();

			base.Dispose(disposing);
		}

		// 用于注册 ComObject 的 IClassFactory 接口
		public static bool RegisterFactory()
		{
			// Reflection gives the declaring type, which is registered as a single-use class
			// factory.
			System.Reflection.MethodBase mb = System.Reflection.MethodInfo.GetCurrentMethod();
			Type thisType = mb.DeclaringType;

			return RegisterClassFactoryByType(thisType, RegistrationConnectionType.SingleUse);
		}

		#region IMediaConvertControl 成员

		public string OutputFile
		{
			get { return outputFile; }
			set { outputFile = value; }
		}

		public IComDirectoryConsumer OutputStorage
		{
			get { return outputStorage; }
			set { outputStorage = value; }
		}

		public IMediaEncodeParams EncodeParams
		{
			get { return mediaEncodeParams; }
		}

		public EncodeClipTime ClipTime
		{
			get { return clipTime; }
			set { clipTime = value; }
		}

		public ISplitParams SplitParams
		{
			get { return splitParams; }
		}

		public IConvertSourceList Sources
		{
			get { return sourceList; }
		}

		public IMediaConvertProgress Progress
		{
			// The client callback is stored on the ConvertProgress object, and
			// ConvertProgress.Dispose clears it.
			get { return progress.progress; }
			set { progress.progress = value; }
		}

		public IWatermark Watermark
		{
			get { return watermark; }
		}

		public ISubPicParams SubPicParams
		{
			get { return subPicParams; }
		}

		void DisposeConverter()
		{
			// The field is read into a local, disposed, then nulled, so the next InitConverter
			// builds a fresh instance.
			MediaConverter luConverter = converter;
			if (luConverter != null)
			{
				luConverter.Dispose();
				converter = null;
			}
		}

		public void InitConverter()
		{
			// If a converter already exists, this does nothing. Settings changed after that take
			// effect only on the next Start, which disposes the converter first.
			if (converter == null)
			{
				converter = new MediaConverter();

				foreach (ConvertSource source in sourceList)
				{
					// A source backed by a stream provider is added through that provider,
					// otherwise by file name. All sources are added as clips in list order.
					if (source.Source != null)
						converter.AddSource(source.Source, source.DecodeModel, SOURCE_TYPE.ST_CLIP);
					else
						converter.AddSource(source.FileName, source.DecodeModel, SOURCE_TYPE.ST_CLIP);
				}

				converter.ProgressInterval = 100;

				converter.OutputFile = OutputFile;
				converter.OutputStorage = OutputStorage;

				converter.SubPicParams.subPicFileName = subPicParams.SubPicFileName;
				converter.SubPicParams.opacity = subPicParams.Opacity;
				converter.SubPicParams.SubStyle = subPicParams.ToSubPicStyle();

				converter.EncodeParams.TwoPassMode = mediaEncodeParams.UseTwoPass;
				converter.EncodeParams.Param = mediaEncodeParams.ToEncodeParam();

				// Fade lengths are copied only when fadeParams is not empty; otherwise the inner
				// converter keeps its own fade settings.
				if (!fadeParams.IsEmpty)
				{
					converter.FadeParams.FadeInLength = fadeParams.FadeInLength;
					converter.FadeParams.FadeOutLength = fadeParams.FadeOutLength;
				}

				// OnProgress reports first-pass events as 100 plus the percent. For example, a
				// MEST_FIRSTPASS event at 50% is sent as 150 out of a total of 200.
				progress.progresstotal = mediaEncodeParams.UseTwoPass ? 200 : 100;// 两遍编码时分两阶段进行进度显示

				// With SplitStyle.Unspecify no split is applied, so a single output is produced.
				if (splitParams.Style != SplitStyle.Unspecify)
					converter.Split.SplitBy(splitParams.Style, splitParams.Limit);

				// The handler is attached last, after every setting has been copied.
				converter.ProgressChanged += progress.OnProgress;
			}
		}

		int StartInternal(object userState)
		{
			DisposeConverter();
			InitConverter();

			// The first preview image is prepared before encoding starts.
			converterPreview.PrepareFirstImage();

			// For example, ClipTime (10, 5) calls Start(10, 5), while the default (0, 0) calls
			// Start() and converts the whole input.
			if (clipTime.Length > 0)
				return converter.Start(clipTime.Start, clipTime.Length);
			else
				return converter.Start();
		}

		public int Start()
		{
			return StartInternal(null);
		}

		public int Pause()
		{
			if (converter != null)
				return converter.Pause();
			else
				return E_FAIL;
		}

		public int Resume()
		{
			if (converter != null)
				return converter.Resume();
			else
				return E_FAIL;
		}

		public int Stop()
		{
			if (converter != null)
				return converter.Stop();
			else
				return E_FAIL;
		}

		public System.Drawing.Size OutputVideoSize
		{
			// The size comes from the video encode settings rather than the inner converter, so it
			// can be read before Start.
			get { return new System.Drawing.Size(mediaEncodeParams.VideoEncodeParams.Width, mediaEncodeParams.VideoEncodeParams.Height); }
		}

		/// <summary>
		/// MediaEncodeParams and SplitParams read this to query the live converter; it returns null
		/// before Start.
		/// </summary>
		internal MediaConverter InnerConverter
		{
			get { return converter; }
		}

		public IConverterPreview Preview
		{
			get { return converterPreview; }
		}

		public IFadeParams FadeParams
		{
			get { return fadeParams; }
		}
		#endregion

		/// <summary>
		/// Connects the inner converter's ProgressChanged event to the client's
		/// IMediaConvertProgress callback and records when the job has finished.
		/// </summary>
		class ConvertProgress
		{
			public IMediaConvertProgress progress;
			public bool Completed;
			private ConverterPreview preview;

			/// <summary>
			/// lastst is the tick count of the last forwarded call. lastPercent is the last percent
			/// forwarded, which is also reported on error or stop.
			/// </summary>
			private int lastst, lastPercent;

			/// <summary>
			/// Set by InitConverter: 200 for two-pass encoding, 100 otherwise.
			/// </summary>
			internal int progresstotal;

			public ConvertProgress(ConverterPreview preview)
			{
				this.preview = preview;
			}

			public void Dispose()
			{
				this.progress = null;
			}

			public void OnProgress(object sender, MediaEncodeProgressEventArgs e)
			{
				// With no client callback, events are ignored and Completed is never set.
				if (progress != null)
				{
					// The finally block releases the preview lock even when the callback throws a
					// COMException.
					preview.EnterSafe();
					try
					{
						int result = 0;
						int pct = e.Percent;
						switch (e.Step)
						{
							case MediaEncodingStep.MEST_FIRSTPASS:
								pct = 100 + e.Percent;
								// First-pass events share the same throttling as encode events,
								// using the shifted percent.
								goto case MediaEncodingStep.MEST_ENCODE;
							case MediaEncodingStep.MEST_ENCODE:
								int tick = Environment.TickCount;
								// 由于连续调用进度对象会存在跨进程的问题，导致性能问题
								// 此处添加一个时间限制，间断的 200ms 以上调用进度对象
								if (pct >= lastPercent || tick - lastst > 200)
								{
									result = progress.OnProgress(e.Step, pct, this.progresstotal);
									this.lastPercent = pct;
									this.lastst = tick;
								}
								break;
							case MediaEncodingStep.MEST_DEC_ERROR:
							case MediaEncodingStep.MEST_ENC_ERROR:
							case MediaEncodingStep.MEST_STOPPED:
								// Errors and stops repeat the last forwarded percent and mark the
								// job completed.
								result = progress.OnProgress(e.Step, lastPercent, this.progresstotal);
								this.Completed = true;
								break;
							case MediaEncodingStep.MEST_DONE:
								result = progress.OnProgress(e.Step, 100, this.progresstotal);
								this.Completed = true;
								break;
						}

						// A client reply of S_FALSE asks for cancellation, which is passed back
						// through e.Cancel.
						if (result == (uint)COMReturnCode.S_FALSE)
							e.Cancel = true;
					}
					catch (COMException)
					{
						// If the client call fails, encoding is cancelled and the callback is
						// dropped, so later events are ignored.
						e.Cancel = true;
						this.Completed = true;
						this.progress = null;
					}
					finally
					{
						preview.LeaveSafe();
					}
				}
			}
		}
	}

	/// <summary>
	/// Holds file-level encode settings. A snapshot is taken through ToEncodeParam when the inner
	/// converter is built.
	/// </summary>
	public class MediaEncodeParams : IMediaEncodeParams
	{
		RemoteMediaConverter converter;

		uint fileFourCC;
		bool useTwoPass;

		bool disableVideo;
		bool disableAudio;
		VideoEncodeParams videoEncodeParams;
		AudioEncodeParams audioEncodeParams;

		MediaMetaInfo metaInfo;

		public MediaEncodeParams(RemoteMediaConverter converter)
		{
			this.converter = converter;

			videoEncodeParams = new VideoEncodeParams();
			audioEncodeParams = new AudioEncodeParams();
			metaInfo = new MediaMetaInfo();
		}

		// Convert to MediaConverter::FileEncodeParams
		public EncodeParam ToEncodeParam()
		{
			// A new EncodeParam is built on each call, and the video, audio and metadata objects
			// copy their values into its fields through AssignTo.
			EncodeParam param = new EncodeParam();
			param.FourCC = fileFourCC;

			param.VideoDisable = disableVideo;
			param.AudioDisable = disableAudio;
			videoEncodeParams.AssignTo(ref param.Video);
			audioEncodeParams.AssignTo(ref param.Audio);
			metaInfo.AssignTo(ref param.metaDataInfo);

			return param;
		}

		public uint FileFourCC
		{
			get { return fileFourCC; }
			set { fileFourCC = value; }
		}

		public bool UseTwoPass
		{
			get { return useTwoPass; }
			set { useTwoPass = value; }
		}

		public long EstimateDiskSpace
		{
			get 
			{
				// Returns 0 until Start has created an inner converter.
				if (converter != null)
				{
					MediaConverter inner = converter.InnerConverter;
					if (inner != null)
						return inner.EncodeParams.EstimateDiskSpace;
				}
				return 0;
			}
		}

		public bool DisableVideo
		{
			get { return disableVideo; }
			set { disableVideo = value; }
		}

		public bool DisableAudio
		{
			get { return disableAudio; }
			set { disableAudio = value; }
		}

		public IVideoEncodeParams VideoEncodeParams
		{
			get { return videoEncodeParams; }
		}

		public IAudioEncodeParams AudioEncodeParams
		{
			get { return audioEncodeParams; }
		}

		public IMediaMetaInfo MetaInfo
		{
			get { return metaInfo; }
		}
	}

	public class SplitParams: ISplitParams
	{
		RemoteMediaConverter converter;

		SplitStyle splitStyle;
		uint limit;

		public SplitParams(RemoteMediaConverter converter)
		{
			this.converter = converter;
		}

		public SplitStyle Style
		{
			get { return splitStyle; }
			set { splitStyle = value; }
		}

		public uint Limit
		{
			get { return limit; }
			set { limit = value; }
		}

		public int TargetCount
		{
			get
			{
				// Each read reapplies the current style and limit to the live converter before
				// counting, so changes made after Start reach it too. Returns 0 before Start.
				MediaConverter inner = converter.InnerConverter;
				if (inner != null)
				{
					inner.Split.SplitBy(splitStyle, limit);

					return inner.Split.Count;
				}
				else
					return 0;
			}
		}

		public string this[int index]
		{
			get
			{
				// Applies the split the same way as TargetCount, then returns the name at index.
				// Returns an empty string before Start.
				MediaConverter inner = converter.InnerConverter;
				if (inner != null)
				{
					inner.Split.SplitBy(splitStyle, limit);

					return converter.InnerConverter.Split[index];
				}
				else
					return string.Empty;
			}
		}
	}

	public class SubPicParams: ISubPicParams
	{
		RemoteMediaConverter converter;
		CSubPicStyle subStyle = new CSubPicStyle();

		public SubPicParams(RemoteMediaConverter converter)
		{
			this.converter = converter;
		}

		public string SubPicFileName { get; set; }
		public int Opacity { get; set; }
		public ISubPicStyle SubPic { get { return subStyle; } }

		/// <summary>
		/// Copies each field of CSubPicStyle into a new SubPicStyle. The distance mode is cast to
		/// the matching enum, and the font name is converted to a wide-char array through
		/// StringUtils.
		/// </summary>
		public SubPicStyle ToSubPicStyle()
		{
			SubPicStyle result = new SubPicStyle();

			result.bIsUseOutline = subStyle.bIsUseOutline;
			result.bShadow = subStyle.bShadow;
			result.bUseDefaultStype = subStyle.bUseDefaultStype;
			result.Color = subStyle.Color;
			result.crHalation = subStyle.crHalation;
			result.crOutLineColor = subStyle.crOutLineColor;
			result.eSubpicDistanceMode = (SUBPCI_DISTANCE_MODE)subStyle.eSubpicDistanceMode;
			result.nAngle = subStyle.nAngle;
			result.nFountSize = subStyle.nFountSize;
			result.nHalation = subStyle.nHalation;
			result.nLeftTopX = subStyle.nLeftTopX;
			result.nLeftTopY = subStyle.nLeftTopY;
			result.nOutLineWidth = subStyle.nOutLineWidth;
			result.nToVideoPicDis = subStyle.nToVideoPicDis;
			result.paramShadow = subStyle.paramShadow;

			System.StringUtils.ToWCharArray(subStyle.szFontName, out result.szFontName);
			result.uStyle = subStyle.uStyle;

			return result;
		}
	}

	/// <summary>
	/// A plain settings holder. ToSubPicStyle does not read its SubStyle property.
	/// </summary>
	public class CSubPicStyle : ISubPicStyle
	{
		#region ISubPicStyle 成员

		public int bUseDefaultStype { get; set; }
		public string szFontName { get; set; }
		public int nFountSize { get; set; }
		public uint uStyle { get; set; }
		public int Color { get; set; }

		public int bShadow { get; set; }
		public SHADOWPARAM paramShadow { get; set; }

		public int nHalation { get; set; }
		public int crHalation { get; set; }

		public int bIsUseOutline { get; set; }
		public int nOutLineWidth { get; set; }
		public int crOutLineColor { get; set; }

		public int nAngle { get; set; }
        public int nLeftTopX { get; set; } 
        public int nLeftTopY { get; set; } 
        public int nToVideoPicDis { get; set; } 
		public SUBPCI_DISTANCE_MODE eSubpicDistanceMode { get; set; }

		public SubPicStyle SubStyle { get; set; }

		#endregion
	}

	public class ConvertSourceList: IConvertSourceList, IEnumerable
	{
		RemoteMediaConverter converter;
		List<ConvertSource> sourceList = new List<ConvertSource>();

		public ConvertSourceList(RemoteMediaConverter converter)
		{
			this.converter = converter;
		}

		/// <summary>
		/// Each Add wraps the file in a ConvertSource that refers back to the converter and appends
		/// it to the list. Duplicates are allowed, and list order is the order in which
		/// InitConverter adds the sources.
		/// </summary>
		public IConvertSource Add(string fileName, DEC_MODEL decodeModel, double timeStart)
		{
			ConvertSource source = new ConvertSource(converter, fileName, decodeModel, timeStart);
			sourceList.Add(source);
			return source;
		}

		public IConvertSource Add(string fileName, IComFileProvider streamsource, DEC_MODEL decodeModel, double timeStart)
		{
			ConvertSource source = new ConvertSource(converter, fileName, streamsource, decodeModel, timeStart);
			sourceList.Add(source);
			return source;
		}

		/// <summary>
		/// Removing an item does not dispose it; RemoteMediaConverter.Dispose disposes only the
		/// sources still in the list.
		/// </summary>
		public void RemoveAt(int index)
		{
			sourceList.RemoveAt(index);
		}

		public void Clear()
		{
			sourceList.Clear();
		}

		public int Count
		{
			get { return sourceList.Count; }
		}

		/// <summary>
		/// Returns the same object as the typed indexer, exposed through the interface type.
		/// </summary>
		IConvertSource IConvertSourceList.this[int index]
		{
			get { return sourceList[index]; }
		}

		public ConvertSource this[int index]
		{
			get { return sourceList[index]; }
		}

		#region IEnumerable Members

		/// <summary>
		/// InitConverter and Dispose iterate through this enumerator, so the list must not be
		/// changed while they run.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return sourceList.GetEnumerator();
		}

		#endregion
	}
}
