using System;
using System.Runtime.InteropServices;
using Syromex.COM;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// The engine's converter work task: decode side, encode side and the streams between them.
	/// </summary>
	public interface IMediaConverterEx
	{
		object GetDecMgrExBaseInterface();
		IEncodeCtrlBase GetEncodeCtrlBaseInterface();
		void BeginConfigConverterWorkTask();
		void SetWorktaskType(AV_WORKTASK_TYPE type);
		void SetCallBack(ConverterCallback callback, IntPtr context);
		void ConfirmDecMgrSetting();
		void ConfirmEncMgrSetting();
		IMediaStream GetDecoderStream(int index);
		void SetInputStream(int index, IMediaStream stream);
		ISinkMediaStream GetSinkStream(int index);
		void SetOutputStream(int index, ISinkMediaStream stream);
		void EndConfigConverterWorkTask();
		int StartWorkTask();
		int PauseWorkTask();
		int ResumeWorkTask();
		int StopWorkTask();
	}

	/// <summary>
	/// Decode side of a converter: its sources, the streams picked from them and their trims.
	/// </summary>
	public interface IDecMgrExBase
	{
		void SetMultiSourceModel(MULTI_SOURCE_MODEL model);
		IntPtr AddSource(string fileName, IComFileProvider source, DEC_MODEL mode, SOURCE_TYPE sourceType);
		IMediaInfo GetMediaInfo(IntPtr source);
		void SelectStream(IntPtr source, int track, bool select, int streamIndex);
		IMediaSetting GetMediaSettingInterace(IntPtr source);
	}

	public interface IMediaSetting
	{
		void RemoveAllTrimSegments();
		void AddTrimSegment(out STrimSegment added, STrimSegment segment, bool start, bool end);
	}

	/// <summary>
	/// Encode side of a converter: output format and place, channels and split limits. Time
	/// limits are in milliseconds, size limits in MB.
	/// </summary>
	public interface IEncodeCtrlBase
	{
		void SetOutputFormat(uint fourCC);
		void SetOutputStorage(IComDirectoryConsumer storage);
		void SetOutputFile(string fileName);
		void AddChannel(int streamIndex, ref EncodeParam param, IntPtr reserved);
		void SetDisplayResulotion(int streamIndex, int x, int y);
		void SetFileDurationLimitation(uint limit);
		void SetFileSizeLimitation(uint limit);
		int GetResultFileCount();
		string GetResultFile(int index);
	}

	public interface ISinkMediaStream
	{
	}

	public interface IVideoFilterBuilder
	{
		void SetInputVideoStream(IMediaStream stream);
		IVideoResizer GetVideoResizer();
		IVideoCompositor GetVideoCompositor();
		IMediaStream GetOutPutVideoStream();
	}

	public interface IVideoResizer
	{
		void SetOutputSize(int width, int height);
		void SetInterpolationMode(VideoInterpolationMode mode);
		void SetResizeMode(VideoZoomMode mode);
	}

	public interface IVideoCompositor
	{
		IVideoCompositonItem AddByFileName(string fileName, IComFileProvider source);
	}

	public interface IVideoCompositonItem
	{
		void SetOpacity(int opacity);
	}

	public interface IAudioFilteBuilder
	{
		void SetInputAudioStream(IMediaStream stream);
		IAudioProcess GetAudioProcess();
		IAudioFade GetAudioFade();
		IMediaStream GetOutPutAudioStream();
	}

	public interface IAudioProcess
	{
		void SetSampleRate(int sampleRate);
		void SetChannels(int channels);
	}

	public interface IAudioFade
	{
		/// <summary>
		/// Times in seconds: fade in from fadeInStart for fadeInLength, fade out from fadeOutStart
		/// for fadeOutLength.
		/// </summary>
		int SetFadeInOutTime(double fadeInStart, double fadeInLength, double fadeOutStart, double fadeOutLength);
	}

	/// <summary>
	/// Engine notice to the converter's owner; a non-zero return asks the engine to stop.
	/// </summary>
	public delegate int ConverterCallback(ConverterMessage msg, long wParam, IntPtr lpParam, IntPtr pPrivate);

	public enum ConverterMessage
	{
		SOURCE_EXCEPTION = 1,
		STREAM_EXCEPTION = 2,
		FILE_START = 3,
		FILE_FINISH = 4,
		TASKFINISH = 7,
		VIEWDRAWAFRAM = 8,
		PROGRESSUPDATE = 9,
		FILE_EXCEPTION = 10,
		FILE_CREATE = 11,
	}

	public enum AV_WORKTASK_TYPE
	{
		CODEC = 1,
	}

	public enum MULTI_SOURCE_MODEL
	{
		INDEPENDENT = 1,
	}

	/// <summary>
	/// One trim of a source, in 100-ns units.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct STrimSegment
	{
		public long StartTime;
		public long EndTime;
	}
}

namespace Syromex.Multimedia
{
	public enum SOURCE_TYPE
	{
		ST_CLIP,
	}

	/// <summary>
	/// Stage of an encode as reported to progress handlers. The MEST_ names and the step names of
	/// the program side are other names of the same stages.
	/// </summary>
	public enum MediaEncodingStep
	{
		Unknown,
		Encoding,
		Finished,
		Error,
		FileCreated,
		FileStarted,
		FileFinished,
		MEST_FIRSTPASS,
		MEST_ENC_ERROR,
		Stopped,
		Merging,
		Cancel,
		MEST_ENCODE = Encoding,
		MEST_DONE = Finished,
		Completed = Finished,
		MEST_DEC_ERROR = Error,
		Failed = Error,
		MEST_STOPPED = Stopped,
	}

	public enum SplitStyle
	{
		Unspecify,
		ByTime,
		BySize,
	}
}
