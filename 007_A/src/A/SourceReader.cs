/*
 * Opens media sources through a single engine factory that is created on first use and shared
 * through a static field. SourceReader asks SourceFactory.Create for an opened source at
 * construction, exposes its decoded video and audio streams, and releases it when disposed. Each
 * factory method gets the factory from GetFactory and releases it before returning. When no stream
 * selection is given, the media is probed first and MediaInfo.GetStreamInfo picks the first
 * program's tracks.
 */
using System;

using Ws;
using Ws.Av;
using Ws.Av.VfW;
using Ws.Xs.ComTypes;
using Av = Ws.Av;


namespace A
{
	public class SourceReader : DisposableBase, IAudioVideoSource, IVideoStreamSource, IAudioStreamSource
	{
		private IOpenedSource source;

		public SourceReader(string fileName, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) {
			this.source = SourceFactory.Create(fileName, mode, video, audio, flags);
		}
		/// <summary>
		/// A COM IStream is wrapped in ILK with the given name before it is handed to the factory.
		/// </summary>
		public SourceReader(System.Runtime.InteropServices.ComTypes.IStream stream, string name, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) {
			this.source = SourceFactory.Create(name, new Ws.Xs.ComTypes.ILK(stream, name, true), mode, video, audio, flags);
		}
		public SourceReader(string fileName, IEngineFileProvider stream, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) {
			this.source = SourceFactory.Create(fileName, stream, mode, video, audio, flags);
		}

		public SourceReader(string fileName, IEngineFileProvider stream, DecodeModel flags) : this(fileName, stream, RCN.I, null, null, flags) { }
		public SourceReader(string fileName, DecodeModel flags) : this(fileName, RCN.I, (StreamSelection)(null), (StreamSelection)(null), flags) { }

		/// <summary>
		/// Releases the opened source once and clears the field, so later reads of VideoInput and
		/// AudioInput return null.
		/// </summary>
		protected override void GB(bool disposing) {
			IOpenedSource a = this.source;
			if (a != null) {
				this.source = null;
				System.Runtime.InteropServices.Marshal.ReleaseComObject(a);
			}
			base.GB(disposing);
		}

		/// <summary>
		/// Returns null when there is no source or the engine returns a non-zero code; each read
		/// asks the source again.
		/// </summary>
		public IDecodedStream VideoInput {
			get {
				if (source != null) {
					IDecodedStream result;
					int hr = source.GetVideoStream(out result);
					if (hr == 0) {
						return result;
					}
				}
				return null;
			}
		}
		public IDecodedStream AudioInput {
			get {
				if (source != null) {
					IDecodedStream result;
					int hr = source.GetAudioStream(out result);
					if (hr == 0) {
						return result;
					}
				}
				return null;
			}
		}
		public IOpenedSource Source { get { return source; } }
		public IDecodedStream VideoStream { get { return VideoInput; } }
		public IDecodedStream AudioStream { get { return AudioInput; } }
	}

	public static class SourceFactory
	{
		static System.IntPtr factory = System.IntPtr.Zero;

		/// <summary>
		/// Guards creation and release of the shared factory pointer.
		/// </summary>
		static readonly object factoryLock = new object();

		static SourceFactory()
		{
		}

		/// <summary>
		/// Clears the shared pointer under the lock, so the next GetFactory call creates a new
		/// factory.
		/// </summary>
		public static void Release()
		{
			lock (factoryLock)
			if (factory != System.IntPtr.Zero) {
				int rf = System.Runtime.InteropServices.Marshal.Release(factory);
				factory = System.IntPtr.Zero;
			}
		}

		private static ISourceFactory GetFactory()
		{
			// The lock ensures that concurrent first calls create the factory only once; a failure
			// code is raised as an exception through ThrowExceptionForHR.
			lock (factoryLock)
			{
				if (factory == System.IntPtr.Zero)
				{
					int e = GWM.I(ZWM.TB, null, 1, ZWM.CC, out factory);
					if (e != 0)
					{
						System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(e);
					}
				}
				// Each caller releases the returned object with ReleaseComObject when it is done.
				return (ISourceFactory)BKK.I(factory);
			}
		}


		public static IOpenedSource Create(string fileName, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) {
			return Create(fileName, (IEngineFileProvider)null, mode, video, audio, flags);
		}

		public static IOpenedSource Create(string fileName, IEngineFileProvider stream, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) {
			ISourceFactory e = GetFactory();
			System.IntPtr ip = System.IntPtr.Zero;
			bool iscom = false;

			try {
				if (stream != null) {
					ip = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(stream);
					iscom = System.Runtime.InteropServices.Marshal.IsComObject(stream);
				}

				// Probing runs only when a selection is missing. GetStreamInfo fills only the null
				// ones, so a caller's explicit video choice survives while audio is picked
				// automatically.
				if (video == null || audio == null) {
					IProbedMedia info = e.FastGetMediaInfo(fileName, stream, flags);

					if (info != null) {
						MediaInfo inf = new MediaInfo(info);
						inf.GetStreamInfo(ref video, ref audio);
						System.Runtime.InteropServices.Marshal.FinalReleaseComObject(info);
					}
				}

				return e.CreateMediaDecoder(fileName, stream, video, audio, flags);
			} finally {
				// The IUnknown taken above keeps the stream referenced during the call. If
				// releasing it leaves no references and the stream is a COM object, the stream is
				// passed to BKK.I.
				if (ip != System.IntPtr.Zero) {
					int rf = System.Runtime.InteropServices.Marshal.Release(ip);
					if (rf <= 0) {
						if (iscom) {
							BKK.I(stream);
						}
					}
				}
				System.Runtime.InteropServices.Marshal.ReleaseComObject(e);
			}
		}

		public static IProbedMedia GetInfo(string fileName, RCN mode, DecodeModel flags)
		{
			return GetInfo(fileName, (IEngineFileProvider)null, mode, flags);
		}
		public static IProbedMedia GetInfo(System.Runtime.InteropServices.ComTypes.IStream stream, string name, RCN mode, DecodeModel flags)
		{
			return GetInfo(name, new Ws.Xs.ComTypes.ILK(stream, name, true), mode, flags);
		}

		public static IProbedMedia GetInfo(string fileName, IEngineFileProvider stream, RCN mode, DecodeModel flags)
		{
			ISourceFactory e = GetFactory();
			System.IntPtr local2 = System.IntPtr.Zero;

			// Only a managed stream gets an IUnknown held across the GetMediaInfo call; the
			// factory is released after the call.
			if (stream != null) {
				if (!System.Runtime.InteropServices.Marshal.IsComObject(stream)) {
					local2 = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(stream);
				}
			}
			IProbedMedia bx;
			try {
				bx = e.GetMediaInfo(fileName, stream, flags);
			} finally {
				if (local2 != System.IntPtr.Zero) {
					System.Runtime.InteropServices.Marshal.Release(local2);
				}
			}
			System.Runtime.InteropServices.Marshal.ReleaseComObject(e);
			return bx;
		}

		public static IManagedBitmapData CreateReader(string fileName, StreamSelection video, DecodeModel flags, double rate, bool enabled)
		{
			return CreateReader(fileName, (IEngineFileProvider)null, video, flags, rate, enabled);
		}
		public static IManagedBitmapData CreateReader(string fileName, IEngineFileProvider stream, StreamSelection video, DecodeModel flags, double rate, bool enabled)
		{
			ISourceFactory e = GetFactory();
			System.IntPtr ip = System.IntPtr.Zero;

			try {
				if (stream != null) {
					ip = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(stream);
				}

				// Without a video selection the media is probed. Passing a non-null audio
				// selection makes GetStreamInfo fill in only video, and a file with no video
				// stream returns null without making a thumbnail.
				if (video == null) {
					IProbedMedia m = e.FastGetMediaInfo(fileName, stream, flags);
					if (m != null) {
						MediaInfo inf = new MediaInfo(m);
						StreamSelection audio = new StreamSelection();
						inf.GetStreamInfo(ref video, ref audio);
						System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m);
						if (inf.FirstVideoStream == null) {
							return null;
						}
					}
				}

				IDibBitmap a;
				a = e.GetThumbnail(fileName, stream, video, flags, rate, enabled);

				return ManagedBitmapData.FromDibBitmap(a);
			} finally {
				if (ip != System.IntPtr.Zero) {
					int rf = System.Runtime.InteropServices.Marshal.Release(ip);
					if (rf <= 0) {
						BKK.I(stream);
					}
				}
				System.Runtime.InteropServices.Marshal.ReleaseComObject(e);
			}
		}
	}
}
