using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Syromex.COM;
using Syromex.Common;
using Syromex.Multimedia;
using Syromex.Multimedia.Converter;
using Syromex.Multimedia.Interfaces;
using Syromex.QCom;

namespace WS.VideoConverter
{
    public enum MediaType
    {
        MEDIA_VIDEO,
        MEDIA_AUDIO,
    }

    /// <summary>
    /// Why a clip callback runs: its stream is needed (INIT) or done with (END).
    /// </summary>
    public enum SlideClipFlags
    {
        SLIDE_CLIP_FLAG_INIT,
        SLIDE_CLIP_FLAG_END,
    }

    public delegate Syromex.Multimedia.Interfaces.IMediaStream SlideClipCallback(MediaType mediaType, SlideClipFlags flags);

    /// <summary>
    /// Place of a clip on the timeline (Start to End) and the part of its source it plays
    /// (TrimFrom to TrimTo), in seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CLIP_TIME
    {
        public double Start;
        public double End;
        public double TrimFrom;
        public double TrimTo;
    }

    /// <summary>
    /// A watermark as the engine takes it: a bitmap (header and bits), its alignment, opacity and
    /// rectangle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WatermarkParam
    {
        public IntPtr Module;
        public string ID;
        public WatermarkAlign Align;
        public int Opacity;
        public IntPtr lpbi;
        public IntPtr lpBits;
        public tagRECT Rect;
    }

    /// <summary>
    /// Frame-rate converter of the engine, between a video stream and the encoder.
    /// </summary>
    public interface IVideoSliderFilter
    {
        void SetInputVideoStream(Syromex.Multimedia.Interfaces.IMediaStream stream);
        void SetOutputFrameRate(double frameRate);
        Syromex.Multimedia.Interfaces.IMediaStream GetOutPutVideoStream();
    }

    /// <summary>
    /// Frame grabber of the engine on a video stream, passing the stream on unchanged.
    /// </summary>
    public interface IVideoPreviewFilter
    {
        void SetInputVideoStream(Syromex.Multimedia.Interfaces.IMediaStream stream);
        IDibImage GetFrame();
        Syromex.Multimedia.Interfaces.IMediaStream GetOutPutVideoStream();
    }

    /// <summary>
    /// Decoder of the engine that plays clips one after another on a timeline.
    /// </summary>
    public interface IMediaSlideDecoder
    {
        void AddClip(double length, CLIP_TIME time, SlideClipCallback callback);
    }

    /// <summary>
    /// Class ids of the engine's video converter objects, for WSInterfaceFactory.
    /// </summary>
    public static class clsids
    {
        public static readonly Guid CLSID_VideoSlider = new Guid("5878A5BF-F320-4BC8-86EE-EE77073FE580");
        public static readonly Guid CLSID_VideoPreview = new Guid("9304A2A7-9807-4983-BA97-AE69C08C8D3B");
        public static readonly Guid CLSID_MediaSlideDecoder = new Guid("8B328816-ABAE-49F1-B7E5-A93D46278159");

        /// <summary>
        /// A failed create throws, so a wrapper always has its engine object.
        /// </summary>
        internal static object Create(Guid clsid, Type intf)
        {
            IntPtr unknown;
            int hr = WSInterfaceFactory.CreateInstance(clsid, null, 1, intf.GUID, out unknown);
            if (hr != 0)
            {
                throw new CreateInterfaceException("Could not create " + intf.Name + ".", hr);
            }
            object instance = Marshal.GetObjectForIUnknown(unknown);
            Marshal.Release(unknown);
            return instance;
        }
    }

    /// <summary>
    /// Resizes the video of a source. The source's stream is taken on the first read of
    /// VideoStream, so a source that is not there yet gives the resizer no input.
    /// </summary>
    public class VideoResizer : DisposableObject, IVideoSource
    {
        private readonly IVideoSource source;
        private readonly VideoFilterBuilder builder = new VideoFilterBuilder();
        private readonly IVideoResizer resizer;
        private Size outputSize;
        private VideoInterpolationMode interpolationMode;
        private VideoZoomMode zoomMode;
        private bool attached;

        public VideoResizer(IVideoSource source)
        {
            this.source = source;
            this.resizer = this.builder.GetVideoResizer();
        }

        public Size OutputSize
        {
            get { return this.outputSize; }
            set
            {
                this.outputSize = value;
                this.resizer.SetOutputSize(value.Width, value.Height);
            }
        }

        public VideoInterpolationMode InterpolationMode
        {
            get { return this.interpolationMode; }
            set
            {
                this.interpolationMode = value;
                this.resizer.SetInterpolationMode(value);
            }
        }

        public VideoZoomMode ZoomMode
        {
            get { return this.zoomMode; }
            set
            {
                this.zoomMode = value;
                this.resizer.SetResizeMode(value);
            }
        }

        public Syromex.Multimedia.Interfaces.IMediaStream VideoStream
        {
            get
            {
                if (!this.attached)
                {
                    this.builder.SetInputVideoStream(this.source != null ? this.source.VideoStream : null);
                    this.attached = true;
                }
                return this.builder.GetOutPutVideoStream();
            }
        }
    }

    /// <summary>
    /// Retimes the video of a source to the output frame rate; the input is taken on first use as
    /// in VideoResizer.
    /// </summary>
    public class VideoSlider : DisposableObject, IVideoSource
    {
        private readonly IVideoSource source;
        private readonly IVideoSliderFilter filter = (IVideoSliderFilter)clsids.Create(clsids.CLSID_VideoSlider, typeof(IVideoSliderFilter));
        private double outputFrameRate;
        private bool attached;

        public VideoSlider(IVideoSource source)
        {
            this.source = source;
        }

        public double OutputFrameRate
        {
            get { return this.outputFrameRate; }
            set
            {
                this.outputFrameRate = value;
                this.filter.SetOutputFrameRate(value);
            }
        }

        public Syromex.Multimedia.Interfaces.IMediaStream VideoStream
        {
            get
            {
                if (!this.attached)
                {
                    this.filter.SetInputVideoStream(this.source != null ? this.source.VideoStream : null);
                    this.attached = true;
                }
                return this.filter.GetOutPutVideoStream();
            }
        }
    }

    /// <summary>
    /// Grabs frames of the video of a source while passing it on.
    /// </summary>
    public class VideoPreview : DisposableObject, IVideoSource
    {
        private readonly IVideoSource source;
        private readonly IVideoPreviewFilter filter = (IVideoPreviewFilter)clsids.Create(clsids.CLSID_VideoPreview, typeof(IVideoPreviewFilter));
        private bool attached;

        public VideoPreview(IVideoSource source)
        {
            this.source = source;
        }

        private void Attach()
        {
            if (!this.attached)
            {
                this.filter.SetInputVideoStream(this.source != null ? this.source.VideoStream : null);
                this.attached = true;
            }
        }

        /// <summary>
        /// The frame at the current position, or null when there is none.
        /// </summary>
        public IDibImage GetFrame()
        {
            this.Attach();
            return this.filter.GetFrame();
        }

        public Syromex.Multimedia.Interfaces.IMediaStream VideoStream
        {
            get
            {
                this.Attach();
                return this.filter.GetOutPutVideoStream();
            }
        }
    }

    /// <summary>
    /// Resamples the audio of a source to the output rate and channel count; the input is taken on
    /// first use.
    /// </summary>
    public class AudioProcess : DisposableObject, IAudioSource
    {
        private readonly IAudioSource source;
        private readonly AudioFilteBuilder builder = new AudioFilteBuilder();
        private readonly IAudioProcess process;
        private int sampleRate;
        private int channels;
        private bool attached;

        public AudioProcess(IAudioSource source)
        {
            this.source = source;
            this.process = this.builder.GetAudioProcess();
        }

        public int SampleRate
        {
            get { return this.sampleRate; }
            set
            {
                this.sampleRate = value;
                this.process.SetSampleRate(value);
            }
        }

        public int Channels
        {
            get { return this.channels; }
            set
            {
                this.channels = value;
                this.process.SetChannels(value);
            }
        }

        public Syromex.Multimedia.Interfaces.IMediaStream AudioStream
        {
            get
            {
                if (!this.attached)
                {
                    this.builder.SetInputAudioStream(this.source != null ? this.source.AudioStream : null);
                    this.attached = true;
                }
                return this.builder.GetOutPutAudioStream();
            }
        }
    }

    /// <summary>
    /// Lays clips out on one timeline; each clip hands out its streams through its callback when
    /// the decoder reaches it.
    /// </summary>
    public class MediaSlideDecoder
    {
        private readonly IMediaSlideDecoder decoder = (IMediaSlideDecoder)clsids.Create(clsids.CLSID_MediaSlideDecoder, typeof(IMediaSlideDecoder));

        public void AddClip(double length, CLIP_TIME time, SlideClipCallback callback)
        {
            this.decoder.AddClip(length, time, callback);
        }
    }
}
