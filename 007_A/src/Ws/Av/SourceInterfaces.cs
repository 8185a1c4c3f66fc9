using System;
using A;

namespace Ws.Av
{
	/// <summary>
	/// An opened source that gives its video and its audio stream, each with result 0 on
	/// success.
	/// </summary>
	public interface IOpenedSource
	{
		int GetVideoStream(out IDecodedStream stream);
		int GetAudioStream(out IDecodedStream stream);
	}

	/// <summary>
	/// The source factory: opens sources, probes files quickly or fully, and takes a
	/// picture at a time.
	/// </summary>
	public interface ISourceFactory
	{
		IOpenedSource CreateMediaDecoder(string fileName, IEngineFileProvider stream, StreamSelection video, StreamSelection audio, DecodeModel flags);
		IProbedMedia FastGetMediaInfo(string fileName, IEngineFileProvider stream, DecodeModel flags);
		IProbedMedia GetMediaInfo(string fileName, IEngineFileProvider stream, DecodeModel flags);
		IDibBitmap GetThumbnail(string fileName, IEngineFileProvider stream, StreamSelection video, DecodeModel flags, double position, bool enabled);
	}

	/// <summary>
	/// The encode graph: configuration brackets, callback, pins between decoder and encoder, and
	/// run control.
	/// </summary>
	public interface IEncodeGraph
	{
		void Z();
		void BB(HBN type);
		void SetCallback(IVM callback, IntPtr context);
		void FB();
		void SetPinStream(int pin, IDecodedStream stream);
		void SetPinSink(int pin, GYM sink);
		void IB();
		void KB();
		int Run();
		int Pause();
		int Resume();
		int Stop();
		IDecodedStream GetPinStream(int pin);
		GYM GetPinSink(int pin);
		IEncodeSources GetSources();
		IEncodeOutput GetOutput();
	}

	/// <summary>
	/// Sources of an encode graph; AddSource adds one and returns its handle.
	/// </summary>
	public interface IEncodeSources
	{
		void I(RBN model);
		IntPtr AddSource(string fileName, IEngineFileProvider stream, DecodeModel flags, QBN options);
		IProbedMedia GetMediaInfo(IntPtr source);
		NWM GetSegments(IntPtr source);
		void SelectTrack(IntPtr source, int track, bool select, int pin);
	}

	public interface NWM
	{
		void DB();
		void CB(out TrimSpan added, TrimSpan segment, bool start, bool end);
	}

	/// <summary>
	/// Output writer of an encode graph. It sets the size (MB) and time (ms) split limits and
	/// lists the files written.
	/// </summary>
	public interface IEncodeOutput
	{
		void SetOutputFormat(uint fourCC);
		void SetProfile(int pin, ref EncodeProfile profile, IntPtr reserved);
		void SetAspectRatio(int pin, int x, int y);
		void SetOutputFolder(IEngineDirectoryConsumer folder);
		void SetOutputFileName(string fileName);
		void SetSizeLimit(uint size);
		void SetTimeLimit(uint time);
		int GetFileCount();
		string GetFileName(int index);
	}

	/// <summary>
	/// The sink an encoder pin writes to.
	/// </summary>
	public interface GYM
	{
	}

	/// <summary>
	/// Encode graph notice; returning 1 asks the graph to cancel.
	/// </summary>
	public delegate int IVM(JVM code, long position, IntPtr param1, IntPtr param2);

	public enum JVM
	{
		I,
		Z,
		AB,
		BB,
		CB,
		DB,
		EB,
		FB,
		GB,
		HB,
		IB,
		JB,
	}

	public enum HBN
	{
		I,
		Z,
	}

	/// <summary>
	/// Video chain of an encode: input, resizer properties, overlay list, output.
	/// </summary>
	public class VideoFilterChain
	{
		private readonly VideoFilterChain.IFilterChain inner;

		/// <summary>
		/// The chain is the engine's video filter builder class, asked for this interface.
		/// </summary>
		public VideoFilterChain()
		{
			object instance;
			int hr = GWM.I(Syromex.Common.mmids.CLSID_CVideoFilterBuilder, null, 1, typeof(VideoFilterChain.IFilterChain).GUID, out instance);
			if (hr != 0)
			{
				throw new EngineCreateException("Could not create video filter chain.", hr);
			}
			this.inner = (VideoFilterChain.IFilterChain)instance;
		}

		public void SetInput(IDecodedStream value)
		{
			this.inner.SetInput(value);
		}

		public IDecodedStream GetOutput()
		{
			return this.inner.GetOutput();
		}

		public IVideoScaler GetScaler()
		{
			return this.inner.GetScaler();
		}

		public IOverlayList GetOverlays()
		{
			return this.inner.GetOverlays();
		}

		public interface IFilterChain
		{
			void SetInput(IDecodedStream value);
			IDecodedStream GetOutput();
			IVideoScaler GetScaler();
			IOverlayList GetOverlays();
		}
	}
}
