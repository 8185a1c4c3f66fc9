/*
 * Wraps a single native play media decoder in a disposable object that exposes its video and audio
 * streams. Every constructor ends in MediaDecodeManager.CreateMediaDecoder. The two shortest ones
 * pass null decode params with a plain media file type, so the manager fills the params by probing
 * the media. Dispose releases the decoder wrapper, after which both stream properties return null.
 */
namespace Syromex.Multimedia{
	using System.Runtime.InteropServices;
	using System.Text;

	using Syromex.COM;
	using Syromex.Common;
	using Syromex.Multimedia.Interfaces;

	/// <summary>
	/// 媒体解码类
	/// </summary>
	public class MediaDecoder : DisposableObject, IMediaSource, IVideoSource, IAudioSource
	{
		#region Constructor and destructor
		/// <summary>
		/// 媒体解码类的构造
		/// </summary>
        /// <param name="mediaPath">媒体数据源文件名，如果为指定source时该参数有效，否则忽略该参数.</param>
        /// <param name="fileType">解码文件类型.</param>
		/// <param name="videoDecParam">视频解码参数.</param>
		/// <param name="audioDecParam">音频解码参数.</param>
		/// <param name="mode">解码模式.</param>
		public MediaDecoder(string mediaPath, FILE_TYPE fileType, DecParam videoDecParam, DecParam audioDecParam, DEC_MODEL mode)
		{
            // No provider is given, so the decoder reads directly from mediaPath.
            mediaDecoder = MediaDecodeManager.CreateMediaDecoder(
                mediaPath, fileType, videoDecParam, audioDecParam, mode);
		}
		/// <summary>
		/// 媒体解码类的构造
		/// </summary>
        /// <param name="stream">使用数据流实例.如果指过参数source，指定参数mediaPath由mediaPath指定.</param>
        /// <param name="mediaPath">媒体数据源文件名，如果为指定source时该参数有效，否则忽略该参数.</param>
        /// <param name="fileType">解码文件类型.</param>
		/// <param name="videoDecParam">视频解码参数.</param>
		/// <param name="audioDecParam">音频解码参数.</param>
		/// <param name="mode">解码模式.</param>
        public MediaDecoder(System.Runtime.InteropServices.ComTypes.IStream stream, string mediaPath, FILE_TYPE fileType, DecParam videoDecParam, DecParam audioDecParam, DEC_MODEL mode)
		{
            // The stream is wrapped in a provider together with mediaPath before the decoder is
            // created from it.
            mediaDecoder = MediaDecodeManager.CreateMediaDecoder(
                mediaPath, new ComIStreamProvider(stream, mediaPath, true), fileType, videoDecParam, audioDecParam, mode);
		}
		/// <summary>
		/// 媒体解码类的构造
		/// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="source">指定读取媒体内容的对象.</param>
        /// <param name="fileType">解码文件类型.</param>
		/// <param name="videoDecParam">视频解码参数.</param>
		/// <param name="audioDecParam">音频解码参数.</param>
		/// <param name="mode">解码模式.</param>
        public MediaDecoder(string mediaPath, IComFileProvider source, FILE_TYPE fileType, DecParam videoDecParam, DecParam audioDecParam, DEC_MODEL mode)
		{
            // Provider and path go to the manager, which holds its own reference on the provider
            // only during creation.
            mediaDecoder = MediaDecodeManager.CreateMediaDecoder(
                mediaPath, source, fileType, videoDecParam, audioDecParam, mode);
		}
		/// <summary>
		/// 媒体解码类的构造
		/// </summary>
        /// <param name="mediaPath">媒体数据源文件名.如果source参数有效时，本参数该参数有效，否则忽略该参数</param>
        /// <param name="source">提供媒体数据源的对象.</param>
        public MediaDecoder(string mediaPath, IComFileProvider source, DEC_MODEL mode)
            : this(mediaPath, source, FILE_TYPE.MEDIA_FILE, null, null, mode) 
        { }
		/// <summary>
		/// 媒体解码类的构造
		/// </summary>
        /// <param name="mediaPath">媒体数据源文件名.</param>
        public MediaDecoder(string mediaPath, DEC_MODEL mode)
            : this(mediaPath, FILE_TYPE.MEDIA_FILE, null, null, mode) 
        { }

        /// <summary>
        /// The field is cleared before the release, so a repeated Dispose or a later property read
        /// finds null instead of a released wrapper.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            IPlayMediaDecoder decoder = this.mediaDecoder;
            if (decoder != null)
            {
                this.mediaDecoder = null;
                Marshal.ReleaseComObject(decoder);
            }

            base.Dispose(disposing);
        }

		#endregion

		#region Decoder Stream Get
        /// <summary>
        /// Video Stream
        /// </summary>
        public IMediaStream VideoStream
        {
            get
            {
                if (this.mediaDecoder != null)
                {
                    IMediaStream videoStream;
                    // A nonzero HRESULT yields null rather than an exception, so callers must
                    // check the result.
                    int hr = this.mediaDecoder.GetVideoStream(out videoStream);
                    if (hr == 0)
                    {
                        return videoStream;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Audio Stream
        /// </summary>
        public IMediaStream AudioStream
        {
            get
            {
                if (this.mediaDecoder != null)
                {
                    IMediaStream audioStream;
                    // Follows the same rule as VideoStream: null after Dispose or on any nonzero
                    // HRESULT.
                    int hr = this.mediaDecoder.GetAudioStream(out audioStream);
                    if (hr == 0)
                    {
                        return audioStream;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 内部接口，返回当前媒体对应的实际媒体解码对象.
        /// </summary>
        public IPlayMediaDecoder Handle
        {
            // Returns the same wrapper this object releases in Dispose, so it is usable only until
            // then and reads null afterwards.
            get { return this.mediaDecoder; }
        }
        #endregion
    
        #region fields
        /// <summary>
        /// Set once by a constructor and cleared by Dispose.
        /// </summary>
        IPlayMediaDecoder mediaDecoder;
        #endregion

    }
}
