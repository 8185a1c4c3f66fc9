/*
 * Wraps one input media file for conversion. It probes the file's streams lazily, then builds a
 * decoder with two chains: resizing and frame-rate conversion for video, and resampling for audio,
 * both shaped by the owning converter's encode settings. LoadMediaInfo caches the metadata and the
 * chosen streams. Init reuses that cache and creates the decoder and processing objects only when
 * they are missing, until DisposeDecoder tears them down. The file is read by name or through a
 * COM file provider given at construction. The object can also register itself as a clip on a
 * slide decoder, whose callback builds the chain when a stream is first requested and releases it
 * when both streams have ended.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Syromex.COM;
using Syromex.Multimedia;
using WS.VideoConverter;
using Syromex.Multimedia.Interfaces;


namespace Syromex.Multimedia.Converter
{
    /// <summary>
    /// 转换源对象
    /// </summary>
    public class ConvertSource : DisposableObject, IConvertSource
    {

        /// <summary>
        /// Both decode parameter objects start with zero IDs and DirectCopy off. With those values,
        /// stream selection in LoadMediaInfo takes the first matching program and stream, and
        /// GetDecParam hands the decoder null.
        /// </summary>
        private readonly VideoDecodeParams videoDecodeParams = new VideoDecodeParams();
        private readonly AudioDecodeParams audioDecodeParams = new AudioDecodeParams();

        /// <summary>
        /// Optional COM provider used instead of opening FileName directly; Dispose releases it, so
        /// this object owns it once it is passed in.
        /// </summary>
        private Syromex.COM.IComFileProvider source;
        /// <summary>
        /// Changing this through DecodeModel discards the current decoder so the next Init rebuilds
        /// it with the new model.
        /// </summary>
        private DEC_MODEL decodeModal;
        /// <summary>
        /// Filled from the media info's Length when streams are selected in LoadMediaInfo;
        /// TimeLength's setter may override it.
        /// </summary>
        private double timeLength = 0;

        /// <summary>
        /// Shared by the resizer and the audio process, which both read from it; created in Init
        /// and released in DisposeDecoder.
        /// </summary>
        private MediaDecoder decoder;
        private IMediaFileInfo mediaInfo;
        private IMediaVideoInfo videoInfo;
        private IMediaAudioInfo audioInfo;
        /// <summary>
        /// Streams handed out through the slide clip callback, kept so they can be released with
        /// FinalReleaseComObject when their clip ends.
        /// </summary>
        private Syromex.Multimedia.Interfaces.IMediaStream videoStream;
        private Syromex.Multimedia.Interfaces.IMediaStream audioStream;

        private RemoteMediaConverter converter;

        private VideoResizer videoResizer;
        private VideoSlider videoSlider;
        private AudioProcess audioProcess;
        /// <summary>
        /// Ends of the built chains as seen by callers: the slider for video and the audio process
        /// for audio. Each is null when that media type is disabled, absent, or the decoder could
        /// not be created.
        /// </summary>
        private IVideoSource lastVideoSource;
        private IAudioSource lastAudioSource;
        /// <summary>
        /// Kept in a field so the delegate given to the slide decoder stays reachable for as long
        /// as this object is.
        /// </summary>
        private SlideClipCallback clipCallback;

        /// <summary>
        /// Reads the file by name; nothing is probed or decoded until a member that calls
        /// LoadMediaInfo or Init is used.
        /// </summary>
        public ConvertSource(RemoteMediaConverter converter, string fileName, DEC_MODEL decodeModel, double timeStart)
        {
            this.converter = converter;
            this.FileName = fileName;
            this.decodeModal = decodeModel;
            this.TimeStart = timeStart;
        }

        /// <summary>
        /// Same as the other constructor, but decoding goes through the given COM provider, which
        /// Dispose later releases.
        /// </summary>
        public ConvertSource(RemoteMediaConverter converter, string fileName, IComFileProvider source, DEC_MODEL decodeModel, double timeStart)
        {
            this.converter = converter;
            this.source = source;
            this.FileName = fileName;
            this.decodeModal = decodeModel;
            this.TimeStart = timeStart;
        }

        protected override void Dispose(bool disposing)
        {
            COMHelper.DisposeComObject(this.source);
            this.source = null;
            DisposeDecoder();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Probes the file with the given decode model, through the provider when one was supplied.
        /// Any exception is traced and turns into a null result, so callers only see a failure as
        /// missing media info.
        /// </summary>
        private IMediaInfo CreateMediaInfoIntf(DEC_MODEL decModel)
        {
            IMediaInfo mediaFileInfo = null;

            try
            {
                if (this.source != null)
                {
                    mediaFileInfo = MediaDecodeManager.GetMediaInfo(this.FileName, this.source, FILE_TYPE.AUTO_TYPE, decModel);
                }
                else
                {
                    mediaFileInfo = MediaDecodeManager.GetMediaInfo(this.FileName, FILE_TYPE.AUTO_TYPE, decModel);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return mediaFileInfo;
        }

        /// <summary>
        /// Returns true when metadata exists and at least one stream was selected. The metadata is
        /// probed once and cached. Stream selection runs again on each call only while neither a
        /// video nor an audio stream has been found.
        /// </summary>
        private bool LoadMediaInfo()
        {
            if (this.mediaInfo == null)
            {
                IMediaInfo mediaInfoIntf = CreateMediaInfoIntf(DecodeModel);
                if (mediaInfoIntf != null)
                {
                    this.mediaInfo = new MediaFileInfo(mediaInfoIntf, this.FileName);
                }
            }

            // A stream matches when its program ID and stream ID equal the configured ones, where
            // zero means any. For example, with ProgramID 0 and StreamID 0, the first video stream
            // of the first program that has any video is chosen, even if earlier programs had
            // none.
            if (this.mediaInfo != null && this.videoInfo == null && this.audioInfo == null)
            {


                this.timeLength = this.mediaInfo.Length;
                IMediaProgramInfos mediaProgramInfos = this.mediaInfo.Programs;
                for (int programIndex = 0; programIndex < mediaProgramInfos.Count; programIndex++)
                {
                    IMediaProgramInfo pis = mediaProgramInfos[programIndex];
                    int programId = pis.ID;

                    // Once a video stream is chosen, later programs are skipped for video but
                    // still searched for audio, so video and audio may come from different
                    // programs.
                    if (this.videoInfo == null && (this.videoDecodeParams.ProgramID == 0 || this.videoDecodeParams.ProgramID == programId))
                    {
                        try
                        {
                            IMediaVideoInfos videoInfos = pis.VideoStreams;
                            if (videoInfos != null)
                            {
                                for (int streamIndex = 0; streamIndex < videoInfos.Count; streamIndex++)
                                {
                                    IMediaVideoInfo vi = videoInfos[streamIndex];
                                    if (this.videoDecodeParams.StreamID == 0 || this.videoDecodeParams.StreamID == vi.Id)
                                    {
                                        this.videoInfo = vi;
                                        break;
                                    }
                                }

                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure while reading one program's video streams is traced, and
                            // the search continues with the next program.
                            Trace.WriteLine("GetVideoStreamInfos Failed, " + ex);
                        }
                    }

                    if (this.audioInfo == null && (this.audioDecodeParams.ProgramID == 0 || this.audioDecodeParams.ProgramID == programId))
                    {
                        try
                        {
                            IMediaAudioInfos audioInfos = pis.AudioStreams;
                            if (audioInfos != null)
                            {
                                for (int streamIndex = 0; streamIndex < audioInfos.Count; streamIndex++)
                                {
                                    IMediaAudioInfo ai = audioInfos[streamIndex];
                                    if (this.audioDecodeParams.StreamID == 0 || this.audioDecodeParams.StreamID == ai.Id)
                                    {
                                        this.audioInfo = ai;
                                        break;
                                    }
                                }

                            }

                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("GetAudioStreamInfos Failed, " + ex);
                        }
                    }
                }
            }

            return this.mediaInfo != null && (this.videoInfo != null || this.audioInfo != null);
        }

        /// <summary>
        /// Builds the decoder and the processing chains on demand. Repeated calls reuse whatever
        /// already exists, which is why every stream accessor and the INIT callback can call it
        /// freely.
        /// </summary>
        private void Init()
        {
            LoadMediaInfo();

            // If construction fails the decoder stays null and the exception is only traced; no
            // chain is built and both sources are null.
            if (this.decoder == null)
            {
                try
                {
                    if (this.source != null)
                    {
                        this.decoder = new MediaDecoder(this.FileName, this.source, FILE_TYPE.AUTO_TYPE, this.videoDecodeParams.GetDecParam(), this.audioDecodeParams.GetDecParam(), this.decodeModal);
                    }
                    else
                    {
                        this.decoder = new MediaDecoder(this.FileName, FILE_TYPE.AUTO_TYPE, this.videoDecodeParams.GetDecParam(), this.audioDecodeParams.GetDecParam(), this.decodeModal);
                    }

                }
                catch (Exception ex)
                {
                    Trace.WriteLine("CreateMediaDecorder failed, error is " + ex.Message);
                }
            }

            if (this.decoder == null)
            {
                this.lastVideoSource = null;
                this.lastAudioSource = null;
                return;
            }



            // Encode settings are read only while a chain is being built. While lastVideoSource or
            // lastAudioSource is set, later changes are not picked up until DisposeDecoder clears
            // them.
            IMediaEncodeParams encParams = this.converter.EncodeParams;

            // Video chain: the decoder feeds the resizer (output size, interpolation, zoom), which
            // feeds the slider (output frame rate). Callers receive the slider.
            if (!encParams.DisableVideo && this.videoInfo != null)
            {
                if (this.lastVideoSource == null)
                {
                    IVideoEncodeParams videoEncParams = encParams.VideoEncodeParams;

                    if (this.videoResizer == null)
                    {
                        this.videoResizer = new VideoResizer(this.decoder);
                    }

                    Size outputSize = new Size(videoEncParams.Width, videoEncParams.Height);

                    this.videoResizer.OutputSize = outputSize;
                    this.videoResizer.InterpolationMode = videoEncParams.InterpolationMode;
                    this.videoResizer.ZoomMode = videoEncParams.ZoomMode;

                    if (this.videoSlider == null)
                    {
                        this.videoSlider = new VideoSlider(this.videoResizer);
                    }

                    this.videoSlider.OutputFrameRate = videoEncParams.FrameRate;

                    this.lastVideoSource = this.videoSlider;

                }
            }
            else
            {
                // Disabled or missing video only clears the exposed source; an already built
                // resizer and slider stay for reuse until DisposeDecoder.
                this.lastVideoSource = null;
            }

            // Audio chain: the decoder feeds the audio process, which converts to the encoder's
            // sample rate and channel count.
            if (!encParams.DisableAudio && this.audioInfo != null)
            {
                if (this.lastAudioSource == null)
                {
                    IAudioEncodeParams audioEncParams = encParams.AudioEncodeParams;

                    if (this.audioProcess == null)
                    {
                        this.audioProcess = new AudioProcess(this.decoder);
                    }

                    this.audioProcess.SampleRate = audioEncParams.SampleRate;
                    this.audioProcess.Channels = audioEncParams.Channels;

                    this.lastAudioSource = this.audioProcess;
                }
            }
            else
            {
                this.lastAudioSource = null;
            }


        }

        /// <summary>
        /// Either output may be null, meaning that media type is not available for conversion from
        /// this file.
        /// </summary>
        public void GetMediaSource(out IVideoSource videoSource, out IAudioSource audioSource)
        {
            Init();
            videoSource = this.lastVideoSource;
            audioSource = this.lastAudioSource;

        }

        /// <summary>
        /// Drops the decoder and every processing object so the next Init rebuilds them. The cached
        /// media info and stream selection are kept, so nothing is probed again.
        /// </summary>
        private void DisposeDecoder()
        {
            this.lastVideoSource = null;
            this.lastAudioSource = null;
            this.videoStream = null;
            this.audioStream = null;

            if (this.decoder != null)
            {
                this.decoder.Dispose();
                this.decoder = null;
            }
            if (this.videoResizer != null)
            {
                this.videoResizer.Dispose();
                this.videoResizer = null;
            }
            if (this.videoSlider != null)
            {
                this.videoSlider.Dispose();
                this.videoSlider = null;
            }
            if (this.audioProcess != null)
            {
                this.audioProcess.Dispose();
                this.audioProcess = null;
            }

        }


        /// <summary>
        /// Registers this file as a single untrimmed clip from TimeStart to TimeStart + TimeLength.
        /// For example, TimeStart 5 and length 12 give Start 5, End 17, TrimFrom 0 and TrimTo 12.
        /// Returns false without registering anything when no stream could be selected.
        /// </summary>
        public bool AddClipToSlider(MediaSlideDecoder slideDecoder)
        {
            if (!LoadMediaInfo())
            {
                return false;
            }

            CLIP_TIME ct = new CLIP_TIME();
            ct.Start = this.TimeStart;
            ct.End = this.TimeStart + this.TimeLength;
            ct.TrimFrom = 0;
            ct.TrimTo = this.TimeLength;

            if (this.videoInfo == null && this.audioInfo == null)
            {
                return false;
            }

            // A new delegate replaces any earlier one on each call, and the field keeps it alive
            // while the slide decoder holds it.
            this.clipCallback = new SlideClipCallback(OnClipCallback);

            slideDecoder.AddClip(this.TimeLength, ct, this.clipCallback);

            return true;
        }

        /// <summary>
        /// On INIT it builds the chains and returns the stream of the requested type, or null if
        /// that type is unavailable. On END, or any other flag, it releases that type's stream.
        /// Once both are released it disposes the decoder so a later INIT rebuilds it. It returns
        /// null in every case except INIT.
        /// </summary>
        private Syromex.Multimedia.Interfaces.IMediaStream OnClipCallback(MediaType mediaType, SlideClipFlags flags)
        {
            switch (flags)
            {
                case SlideClipFlags.SLIDE_CLIP_FLAG_INIT:
                    Init();
                    switch (mediaType)
                    {
                        case MediaType.MEDIA_VIDEO:
                            if (this.lastVideoSource != null)
                            {
                                this.videoStream = this.lastVideoSource.VideoStream;
                            }
                            return this.videoStream;
                        case MediaType.MEDIA_AUDIO:
                            if (this.lastAudioSource != null)
                            {
                                this.audioStream = this.lastAudioSource.AudioStream;
                            }
                            return this.audioStream;
                    }
                    break;
                case SlideClipFlags.SLIDE_CLIP_FLAG_END:
                default:
                    switch (mediaType)
                    {
                        case MediaType.MEDIA_VIDEO:
                            if (this.videoStream != null)
                            {
                                // FinalReleaseComObject drops all runtime-callable-wrapper
                                // references at once, so the stream must not be used through any
                                // other managed reference afterwards.
                                Marshal.FinalReleaseComObject(this.videoStream);
                            }
                            this.videoStream = null;
                            break;
                        case MediaType.MEDIA_AUDIO:
                            if (this.audioStream != null)
                            {
                                Marshal.FinalReleaseComObject(this.audioStream);
                            }
                            this.audioStream = null;
                            break;
                    }

                    // For a file with only one media type, this condition is met after that type's
                    // single END, because the other field was never set.
                    if (this.videoStream == null && this.audioStream == null)
                    {
                        DisposeDecoder();
                    }
                    break;
            }


            return null;
        }



        #region IConvertSource Members

        public string FileName
        {
            get;
            private set;
        }

        public IComFileProvider Source
        {
            get
            {
                return this.source;
            }
        }

        /// <summary>
        /// Setting the same value does nothing. A different value discards the decoder chain but
        /// keeps the cached media info.
        /// </summary>
        public DEC_MODEL DecodeModel
        {
            get
            {
                return this.decodeModal;
            }
            set
            {
                if (value != this.decodeModal)
                {
                    this.decodeModal = value;
                    DisposeDecoder();
                }
            }
        }

        public double TimeStart
        {
            get;
            set;
        }

        /// <summary>
        /// Reading the length triggers probing, so it is 0 when the file cannot be probed and no
        /// length was set.
        /// </summary>
        public double TimeLength
        {
            get
            {
                LoadMediaInfo();
                return this.timeLength;
            }
            set
            {
                this.timeLength = value;
            }
        }

        /// <summary>
        /// Returned by reference. Edits affect stream selection only before a stream has been
        /// chosen, and affect decoding only before the decoder is built.
        /// </summary>
        public IVideoDecodeParams VideoDecodeParams
        {
            get
            {
                return this.videoDecodeParams;
            }
        }

        public IAudioDecodeParams AudioDecodeParams
        {
            get
            {
                return this.audioDecodeParams;
            }
        }

        /// <summary>
        /// Builds the chain if needed and returns the video source's stream directly; unlike the
        /// clip callback, it does not keep the stream in videoStream.
        /// </summary>
        public Syromex.Multimedia.Interfaces.IMediaStream VideoStream
        {
            get
            {
                Init();
                if (this.lastVideoSource != null)
                {
                    return this.lastVideoSource.VideoStream;
                }
                return null;

            }
        }

        public Syromex.Multimedia.Interfaces.IMediaStream AudioStream
        {
            get
            {
                Init();
                if (this.lastAudioSource != null)
                {
                    return this.lastAudioSource.AudioStream;
                }
                return null;

            }
        }

        /// <summary>
        /// Null when the file could not be probed.
        /// </summary>
        public IMediaFileInfo MediaInfo
        {
            get
            {
                LoadMediaInfo();
                return this.mediaInfo;
            }
        }

        public IMediaVideoInfo VideoInfo
        {
            get
            {
                LoadMediaInfo();
                return this.videoInfo;
            }
        }

        public IMediaAudioInfo AudioInfo
        {
            get
            {
                LoadMediaInfo();
                return this.audioInfo;
            }
        }

        #endregion

    }
}
