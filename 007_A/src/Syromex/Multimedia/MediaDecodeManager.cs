/*
 * Static entry points for probing media info, creating decoders and taking thumbnails, all through
 * one native play decode manager shared by every caller. CreateDecMgr creates that manager once
 * under a lock and gives each caller a fresh wrapper. The caller releases the wrapper when done,
 * while the raw pointer stays cached. DisposeCurrentThreadedDecMgr releases the cached pointer, so
 * the next call creates a new manager. Methods that take a provider hold a COM reference on it
 * during the native call and drop it afterwards.
 */
namespace Syromex.Multimedia{
    using System;
    using System.Runtime.InteropServices;

    using Syromex.COM;
    using Syromex.Common;
    using Syromex.Multimedia.Interfaces;

    /// <summary>
    /// 媒体解码管理类.
    /// </summary>
    public static class MediaDecodeManager
    {
        /// <summary>
        /// Raw reference to the shared manager; IntPtr.Zero means none exists yet.
        /// </summary>
        private static IntPtr	decmgr;

        /// <summary>
        /// Guards creation and release of the shared decode manager pointer.
        /// </summary>
        private static readonly object decmgrLock = new object();

        /// <summary>
        /// 媒体解码管理类的构造.
        /// </summary>
        static MediaDecodeManager()
        {
        }

        /// <summary>
        /// 销毁当前线程的解码管理对象.
        /// </summary>
        public static void DisposeCurrentThreadedDecMgr()
        {
            // Runs under the same lock as creation, so CreateDecMgr cannot hand out the pointer
            // while it is being released. Wrappers already handed out keep their own references.
            lock (decmgrLock)
            if (decmgr != IntPtr.Zero)
            {
                Marshal.Release(decmgr);
                decmgr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// 创建内部操作媒体解码管理对象.
        /// </summary>
        /// <returns>媒体解码管理对象.</returns>
        private static IPlayDecMgr CreateDecMgr()
        {
            lock (decmgrLock)
            {
                // Created only once; later calls reuse the same object until
                // DisposeCurrentThreadedDecMgr clears it.
                if (decmgr == IntPtr.Zero)
                {
                    int hr = WSInterfaceFactory.CreateInstance(mmids.CLSID_CPlayDecMgr, null, 1, mmids.IID_IPlayDecMgr, out decmgr);
                    if (hr != 0)
                    {
                        // ThrowExceptionForHR throws only for failure HRESULTs; nonzero success
                        // codes fall through to the return.
                        Marshal.ThrowExceptionForHR(hr);
                    }
                }

                // The wrapper is returned while the lock is held. Callers release it with
                // ReleaseComObject, which leaves decmgr cached.
                return (IPlayDecMgr)COMHelper.SafeGetObjectForIUnknown(decmgr);
            }
        }

        /// <summary>
        /// 创建媒体解码类的实例.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，如果为指定source时该参数有效，否则忽略该参数.</param>
        /// <param name="fileType">解码文件类型.</param>
        /// <param name="videoDecParam">视频解码参数.</param>
        /// <param name="audioDecParam">音频解码参数.</param>
        /// <param name="mode">解码模式.</param>
        /// <returns>返回一个接口实例，该接口在内部提供了一些特定功能的方法.</returns>
        public static IPlayMediaDecoder CreateMediaDecoder(
            string mediaPath,
            FILE_TYPE fileType,
            DecParam videoDecParam, DecParam audioDecParam,
            DEC_MODEL mode)
        {
            // Passes no provider, so the decoder reads from mediaPath.
            return CreateMediaDecoder(mediaPath, null, fileType, videoDecParam, audioDecParam, mode);
        }
        /// <summary>
        /// 创建媒体解码类的实例.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="pSource">指定读取媒体内容的对象.</param>
        /// <param name="fileType">解码文件类型.</param>
        /// <param name="videoDecParam">视频解码参数.</param>
        /// <param name="audioDecParam">音频解码参数.</param>
        /// <param name="mode">解码模式.</param>
        /// <returns>返回一个接口实例，该接口在内部提供了一些特定功能的方法.</returns>
        public static IPlayMediaDecoder CreateMediaDecoder(
            string mediaPath,
            IComFileProvider pSource,
            FILE_TYPE fileType,
            DecParam videoDecParam, 
            DecParam audioDecParam, 
            DEC_MODEL mode)
        {
            IPlayDecMgr	decMgr = CreateDecMgr();
            IntPtr		pSrc = IntPtr.Zero;

            // Computed up front so the finally block disposes the provider only when it is a COM
            // object.
            bool comSource = null != pSource && Marshal.IsComObject(pSource);
            try
            {
                if(pSource != null)
                {
                    //pSource add ref couting
                    pSrc = Marshal.GetIUnknownForObject(pSource);
                }

                // If either param is missing, a fast probe fills them through GetDecodeParam. If
                // the probe returns null, they go to the native call as they are.
                if (videoDecParam == null || audioDecParam == null)
                {
                    IMediaInfo mediaInfo = decMgr.FastGetMediaInfo(mediaPath, pSource, mode);
                    if (mediaInfo != null)
                    {
                        MediaFileInfo mediaFileInfo = new MediaFileInfo(mediaInfo);
                        mediaFileInfo.GetDecodeParam(ref videoDecParam, ref audioDecParam);
                        Marshal.FinalReleaseComObject(mediaInfo);
                    }
                }

                return decMgr.CreateMediaDecoder(mediaPath, pSource, videoDecParam, audioDecParam, mode);
            }
            finally
            {
                if (pSrc != IntPtr.Zero)
                {
                    // Release returns the remaining count. Zero or less means this was the last
                    // reference, and a COM provider is then disposed.
                    int refCount = Marshal.Release(pSrc);
                    if (refCount <= 0)
                    {
                        if (comSource)
                        {
                            COMHelper.DisposeComObject(pSource);
                        }
                    }
                }
                // Releases only this wrapper; the cached manager pointer is untouched.
                Marshal.ReleaseComObject(decMgr);
            }
        }

        /// <summary>
        /// 获取媒体文件信息.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="fileType">媒体文件类型.</param>
        /// <param name="decModel">解码模式.</param>
        /// <returns>返回一个接口实例，该接口在内部提供了一些特定功能的方法.</returns>
        public static IMediaInfo GetMediaInfo(string mediaPath,
            FILE_TYPE fileType,
            DEC_MODEL decModel)
        {
            // Passes no provider, so the info comes from mediaPath alone.
            return GetMediaInfo(mediaPath, null, fileType, decModel);
        }
        /// <summary>
        /// 获取媒体文件信息.
        /// </summary>
        /// <param name="stream">使用数据流实例.如果指过参数source，指定参数mediaPath由mediaPath指定.</param>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="fileType">媒体文件类型.</param>
        /// <param name="decModel">解码模式.</param>
        /// <returns>返回一个接口实例，该接口在内部提供了一些特定功能的方法.</returns>
        public static IMediaInfo GetMediaInfo(System.Runtime.InteropServices.ComTypes.IStream stream,
            string mediaPath,
            FILE_TYPE fileType,
            DEC_MODEL decModel)
        {
            // Wraps the stream in a provider so it goes through the provider overload, with
            // mediaPath passed along to the wrapper.
            return GetMediaInfo(mediaPath, new ComIStreamProvider(stream, mediaPath, true), fileType, decModel);
        }
        /// <summary>
        /// 获取媒体文件信息.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="pSource">指定读取媒体内容的对象.</param>
        /// <param name="fileType">媒体文件类型.</param>
        /// <param name="decModel">解码模式.</param>
        /// <returns>返回一个接口实例，该接口在内部提供了一些特定功能的方法.</returns>
        public static IMediaInfo GetMediaInfo(string mediaPath,
            IComFileProvider pSource,
            FILE_TYPE fileType,
            DEC_MODEL decModel)
        {
            IPlayDecMgr	decMgr = CreateDecMgr();
            IntPtr pSrc = IntPtr.Zero;
            // Only a managed provider gets a COM pointer here, and it is released after the
            // call.
            if(pSource != null && !Marshal.IsComObject(pSource))
            {
                pSrc = Marshal.GetIUnknownForObject(pSource);
            }

            // The returned info is handed to the caller unreleased, so the caller owns it.
            IMediaInfo mediaInfo = decMgr.GetMediaInfo(mediaPath, pSource, decModel);
            if (pSrc != IntPtr.Zero)
            {
                Marshal.Release(pSrc);
            }

            Marshal.ReleaseComObject(decMgr);
            return mediaInfo;
        }

        /// <summary>
        /// 获取缩略图.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="videoDecParam">视频解码参数.</param>
        /// <param name="mode">解码模式.</param>
        /// <param name="pickTime">截取的时间点.</param>
        /// <param name="removeBlackPicture">是否去黑边.</param>
        public static IMarshalBitmapData GetThumbnail(string mediaPath,
            DecParam videoDecParam,
            DEC_MODEL mode,
            double pickTime,
            bool removeBlackPicture)
        {
            return GetThumbnail(mediaPath, null, videoDecParam, mode, pickTime, removeBlackPicture);
        }
        /// <summary>
        /// 获取缩略图.
        /// </summary>
        /// <param name="mediaPath">媒体数据源文件名，注意：该参数一定要有效，必须指定完整的文件名.</param>
        /// <param name="pSource">指定读取媒体内容的对象.</param>
        /// <param name="videoDecParam">视频解码参数.</param>
        /// <param name="mode">解码模式.</param>
        /// <param name="pickTime">截取的时间点.</param>
        /// <param name="removeBlackPicture">是否去黑边.</param>
        public static IMarshalBitmapData GetThumbnail(string mediaPath,
            IComFileProvider pSource,
            DecParam videoDecParam,
            DEC_MODEL mode,
            double pickTime,
            bool removeBlackPicture)
        {
            IPlayDecMgr	decMgr = CreateDecMgr();

            IntPtr pSrc = IntPtr.Zero;
            try
            {
                if(pSource != null)
                {
                    pSrc = Marshal.GetIUnknownForObject(pSource);
                }

                // The probe runs only when no video param was given. A media with no default video
                // stream returns null, and the finally block still releases the provider and
                // manager.
                if (videoDecParam == null)
                {
                    IMediaInfo mediaInfo = decMgr.FastGetMediaInfo(mediaPath, pSource, mode);
                    if (mediaInfo != null)
                    {
                        MediaFileInfo mediaFileInfo = new MediaFileInfo(mediaInfo);
                        // An audio param object is supplied only because GetDecodeParam takes
                        // both; the video result is the one used.
                        DecParam audioDecParam = new DecParam();
                        mediaFileInfo.GetDecodeParam(ref videoDecParam, ref audioDecParam);
                        Marshal.FinalReleaseComObject(mediaInfo);

                        if (mediaFileInfo.DefaultVideoStream == null)
                        {
                            return null;
                        }
                    }
                }

                IDibImage thumb = decMgr.GetThumbnail(mediaPath, pSource, videoDecParam, mode, pickTime, removeBlackPicture);
                // The native DIB image is converted to the marshalled bitmap type before
                // returning.
                IMarshalBitmapData mbd = MarshalBitmapData.FromDibImage(thumb);
                return mbd;
            }
            finally
            {
                if (pSrc != IntPtr.Zero)
                {
                    int refCount = Marshal.Release(pSrc);
                    // Unlike CreateMediaDecoder, the provider is disposed whenever the count
                    // reaches zero, whether or not it is a COM object.
                    if (refCount <= 0)
                    {
                        COMHelper.DisposeComObject(pSource);
                    }
                }

                // Releases only this wrapper, leaving the shared manager pointer cached.
                Marshal.ReleaseComObject(decMgr);
            }
        }
    }
}
