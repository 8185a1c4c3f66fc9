using System;

namespace A
{
	/// <summary>
	/// One demuxed stream. GetAudioFormat and GetVideoFormat point at the engine's AudioStreamFormat audio or VideoStreamFormat video description.
	/// </summary>
	public interface IDemuxedStream
	{
		MediaStreamType GetStreamType();
		int GetId();
		uint GetFourCC();
		string GetCodecName();
		string GetCodecDescription();
		double GetLength();
		long GetBitrate();
		IntPtr GetAudioFormat();
		IntPtr GetVideoFormat();
		string GetLanguage();
	}
	/// <summary>
	/// A decoded stream of the engine. GetInfo describes it, Seek seeks to a time in seconds and returns
	/// the time reached, GetSampleObject gives the engine's sample object for the current position.
	/// </summary>
	public interface IDecodedStream
	{
		IDemuxedStream GetInfo();
		IntPtr GetSampleObject();
		double Seek(double position, bool keyFrame);
	}

	/// <summary>
	/// A device-independent bitmap: width, height, bits per pixel, image size,
	/// row length, header and pixel pointers.
	/// </summary>
	public interface IDibBitmap
	{
		int GetWidth();
		int GetHeight();
		int GetBitCount();
		int GetImageSize();
		int GetStride();
		IntPtr GetHeader();
		IntPtr GetBits();
	}

	/// <summary>
	/// A source with both a video and an audio side.
	/// </summary>
	public interface IAudioVideoSource : IVideoStreamSource, IAudioStreamSource
	{
	}

	/// <summary>
	/// Anything with a video stream to hand on.
	/// </summary>
	public interface IVideoStreamSource
	{
		IDecodedStream VideoStream { get; }
	}

	/// <summary>
	/// Attaches a video property object to the stream it works on.
	/// </summary>
	public interface IVideoFilterInput
	{
		int SetInput(IDecodedStream stream);
	}

	/// <summary>
	/// The stream a video property object puts out.
	/// </summary>
	public interface IVideoFilterOutput
	{
		IDecodedStream GetOutput();
	}

	public interface IAudioFilterInput
	{
		int SetInput(IDecodedStream stream);
	}

	public interface IAudioFilterOutput
	{
		IDecodedStream GetOutput();
	}

	/// <summary>
	/// Native sample object behind a stream and its current sample.
	/// </summary>
	public interface ISampleSource
	{
		IntPtr GetCurrentSample();
	}

	/// <summary>
	/// Frame-rate converter properties: buffer time and device time stamps.
	/// </summary>
	public interface IFrameRateConverterProperties
	{
		void SetMaxBufferTime(double value);
		double GetMaxBufferTime();
		void SetUseDeviceTimestamp(bool value);
		bool GetUseDeviceTimestamp();
	}

	public interface IDockProperties
	{
		void SetDocked(bool value);
		bool GetDocked();
	}

	public interface IBorderProperties
	{
		void SetBorders(RECT value);
		RECT GetBorders();
	}

	public interface FWM
	{
		IDibBitmap I();
	}

	public interface IServerBufferingProperties
	{
		void SetDisableServerBuffering(bool value);
		bool GetDisableServerBuffering();
	}

	public interface UXM
	{
	}

	/// <summary>
	/// Audio chain: input, output, resampling, priority, fades and DB.
	/// </summary>
	public interface IAudioFilterChain
	{
		void SetInput(IDecodedStream value);
		IDecodedStream GetOutput();
		IAudioResampler GetResampler();
		IAudioPriority GetPriority();
		IAudioFader GetFader();
		DXM DB();
	}

	public interface DXM
	{
	}

	/// <summary>
	/// The transcoder: video and audio input, length, range, sink, output streams, stop, start,
	/// pause, resume, seek, origin, compatibility and output format.
	/// </summary>
	public interface ITranscoder
	{
		void SetVideoInput(IDecodedStream stream);
		void SetAudioInput(IDecodedStream stream);
		double GetLength();
		void SetRange(double start, double end);
		void SetSink(TranscoderNotifyCallback sink, IntPtr context);
		ITranscoderOutputStreams GetOutputStreams();
		void Stop();
		void Start();
		void Pause(bool value);
		void Resume(bool value);
		void Seek(double position, bool update);
		void FindOrigin();
		void SetCompatibilityMode(bool value);
		void SetOutputFormat(YVM format, string outputFile);
	}

	/// <summary>
	/// Output streams of a transcoder: add, count, remove, item.
	/// </summary>
	public interface ITranscoderOutputStreams
	{
		ITranscoderOutputStream Add(IntPtr format, ref RECT crop);
		int GetCount();
		int Remove(int index);
		ITranscoderOutputStream GetItem(int index);
	}

	public interface ITranscoderOutputStream
	{
		IntPtr I();
		RECT Z();
		IntPtr AB();
	}

	/// <summary>
	/// The slide decoder that lays clips out on one timeline; GC adds a clip of the given length
	/// with its range and the callback that hands out its streams.
	/// </summary>
	public interface SAN
	{
		void GC(double length, FBN range, TAN callback);
	}
}
