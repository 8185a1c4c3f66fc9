using System;
using System.Runtime.InteropServices;
using Syromex.COM;
using Syromex.Common;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	/// <summary>
	/// Video chain behind a decoder stream (resizer, then compositor), made by the engine.
	/// </summary>
	public class VideoFilterBuilder
	{
		private readonly IVideoFilterBuilder inner;

		public VideoFilterBuilder()
		{
			this.inner = (IVideoFilterBuilder)FilterBuilderFactory.Create(mmids.CLSID_CVideoFilterBuilder, mmids.IID_IVideoFilterBuilder);
		}

		public void SetInputVideoStream(IMediaStream stream)
		{
			this.inner.SetInputVideoStream(stream);
		}

		public IVideoResizer GetVideoResizer()
		{
			return this.inner.GetVideoResizer();
		}

		public IVideoCompositor GetVideoCompositor()
		{
			return this.inner.GetVideoCompositor();
		}

		public IMediaStream GetOutPutVideoStream()
		{
			return this.inner.GetOutPutVideoStream();
		}
	}

	/// <summary>
	/// Audio chain behind a decoder stream (resampling, then fades), made by the engine.
	/// </summary>
	public class AudioFilteBuilder
	{
		private readonly IAudioFilteBuilder inner;

		public AudioFilteBuilder()
		{
			this.inner = (IAudioFilteBuilder)FilterBuilderFactory.Create(mmids.CLSID_CAudioFilteBuilder, mmids.IID_IAudioFilteBuilder);
		}

		public void SetInputAudioStream(IMediaStream stream)
		{
			this.inner.SetInputAudioStream(stream);
		}

		public IAudioProcess GetAudioProcess()
		{
			return this.inner.GetAudioProcess();
		}

		public IAudioFade GetAudioFade()
		{
			return this.inner.GetAudioFade();
		}

		public IMediaStream GetOutPutAudioStream()
		{
			return this.inner.GetOutPutAudioStream();
		}
	}

	internal static class FilterBuilderFactory
	{
		/// <summary>
		/// A failed create throws, so a builder always has its engine object.
		/// </summary>
		internal static object Create(Guid clsid, Guid iid)
		{
			IntPtr unknown;
			int hr = WSInterfaceFactory.CreateInstance(clsid, null, 1, iid, out unknown);
			if (hr != 0)
			{
				throw new CreateInterfaceException("Could not create filter builder.", hr);
			}
			object builder = Marshal.GetObjectForIUnknown(unknown);
			Marshal.Release(unknown);
			return builder;
		}
	}
}
