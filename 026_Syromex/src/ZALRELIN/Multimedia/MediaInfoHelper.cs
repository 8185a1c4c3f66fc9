/*
 * Gathers metadata, media type and a thumbnail for one file by reading a shared buffered stream
 * twice. The first pass uses TagLib for tags, embedded artwork and type flags; the second uses a
 * remote media-info service for stream details and a decoded thumbnail. The stream position is
 * restored before each pass and at the end, and the service and tag file are released in finally.
 * Cancellation of the parent task is checked between passes and returns whatever has been gathered
 * so far.
 */
using System;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Common;
using Syromex.COM;
using Syromex.Multimedia.MetaTags;

namespace ZALRELIN.Multimedia
{
    public static class MediaInfoHelper
    {
        /// <summary>
        /// Returns null when the service yields no info or fails, though thumbnail and mediaType
        /// may still be filled from the tag pass. thumbnailResolution only affects the service
        /// thumbnail.
        /// </summary>
        public static Syromex.Multimedia.IMediaFileInfo GetMediaInfo(IAsyncTaskExecution parentTask, IFileProvider fileProvider, 
            System.Drawing.Size thumbnailResolution, 
            out byte[] thumbnail, out MediaType mediaType)
        {
            mediaType = MediaType.None;
            Syromex.Multimedia.IMediaFileInfo mediaInfo = null;
            thumbnail = null;
            using (Stream stream = FullBufferedStream.Buffered(fileProvider.OpenRead(FileOptions.RandomAccess)))
            {
                string fileName = fileProvider.Name;
      
                // Saved so each reader starts from the same place, since both TagLib and the
                // service move the position.
                long originalPosition = stream.Position;

                TagLib.File tagFile = null;
                try
                {
                    // Tag parsing failures are only logged, which leaves tagFile null and the type
                    // flags unset.
                    tagFile = StreamMetaFile.Create(fileName, stream);
                    thumbnail = GetArtwork(tagFile, fileName);
                }
                catch (Exception err)
                {
                    Loger.Write(err);
                }
                if (parentTask != null && parentTask.IsCancelled)
                    return mediaInfo;

                if (tagFile != null)
                {
                    // Flags accumulate: a video with an audio track gives Audio | Video, and a
                    // .heic file that TagLib reports as a photo gives Photo | HEIF.
                    if ((tagFile.Properties.MediaTypes & TagLib.MediaTypes.Audio) == 
                        TagLib.MediaTypes.Audio)
                        mediaType |= ZALRELIN.Device.MediaType.Audio;
                    if ((tagFile.Properties.MediaTypes & TagLib.MediaTypes.Video) == 
                        TagLib.MediaTypes.Video)
                        mediaType |= ZALRELIN.Device.MediaType.Video;
                    if((tagFile.Properties.MediaTypes & TagLib.MediaTypes.Photo) == 
                        TagLib.MediaTypes.Photo)
                        mediaType |= ZALRELIN.Device.MediaType.Photo;
                    if (ZALRELIN.Conversion.HEIF.IsHEICFile(fileName))
                        mediaType |= ZALRELIN.Device.MediaType.HEIF;
                }

                {
                    stream.Position = originalPosition;
        
                    ComRegistrationConnectionType connectionType = ComRegistrationConnectionType.None;
                    Syromex.Multimedia.MediaInfo.IRemoteMediaInfo svr = null;
                    try
                    {
                        svr = Syromex.Multimedia.MediaInfo.RemoteMediaInfoHelper.CreateInstance();

                        IComObjectRegistration objectRegistration = svr as IComObjectRegistration;
                        if (objectRegistration != null)
                            connectionType = objectRegistration.ConnectionType;
                        // A fresh COM-facing wrapper over the same stream is passed to each
                        // service call.
                        ComStreamProvider comFile = new ComStreamProvider(stream, fileName, false);

                        Syromex.Multimedia.IMediaFileInfo info = svr.GetMediaInfo(fileName, comFile, (Syromex.Multimedia.FILE_TYPE)0, Syromex.Multimedia.DEC_MODEL.AVD_MODEL_DECODE);
                        if (info != null)
                        {
                            if (System.Runtime.InteropServices.Marshal.IsComObject(info))
                            {
                                // A COM result is copied into a managed MediaFileInfo so the COM
                                // object can be released at once.
                                mediaInfo = new Syromex.Multimedia.MediaFileInfo(info);
                                COMHelper.DisposeComObject(info);
                            }
                            else
                                mediaInfo = info;

                            // Any default video stream replaces all flags with exactly Video,
                            // dropping Audio or HEIF bits from the tag pass.
                            if (mediaInfo.DefaultVideoStream != null)
                                mediaType = MediaType.Video;
                        }

                        if (parentTask != null && parentTask.IsCancelled)
                            return mediaInfo;

                        if (mediaInfo != null)
                        {
                            // The comparison is exact, so combined flags such as Photo | HEIF or
                            // Audio | Photo request no service thumbnail and keep any embedded
                            // artwork.
                            if (mediaType == MediaType.Video || mediaType == MediaType.Photo)
                            {
                                // Rewound because the info request may have moved the position.
                                stream.Position = originalPosition;

                                comFile = new ComStreamProvider(stream, fileName, false);
                                double thumbnailDuration = 0;
                                Syromex.Multimedia.IMarshalBitmapData bmpData = svr.GetThumbnail(fileName, comFile, thumbnailResolution.Width, 
                                    thumbnailResolution.Height, 
                                    Syromex.Multimedia.DEC_MODEL.AVD_MODEL_DECODE,ref thumbnailDuration);
                                if (bmpData != null)
                                {
                                    using (System.Drawing.Image image = Syromex.Multimedia.MarshalBitmapData.ToBitmap(bmpData))
                                    {
                                        // The service thumbnail replaces any artwork found by
                                        // TagLib and is stored as JPEG bytes.
                                        thumbnail = ImageUtils.GetImageData(image, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    }
                                    COMHelper.DisposeComObject(bmpData);
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        Loger.Write("Get MediaInfo Error", err);
                    }
                    finally
                    {
                        stream.Position = originalPosition;
                        if (svr != null)
                        {
                            // Servers with no registration connection, or that are not COM
                            // objects, are released through COMHelper; COM-connected ones are
                            // released with FinalReleaseComObject.
                            if (connectionType == ComRegistrationConnectionType.None || !System.Runtime.InteropServices.Marshal.IsComObject(svr))
                                COMHelper.DisposeComObject(svr);
                            else
                                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(svr);
                        }

                        if (tagFile != null)
                            tagFile.Dispose();
                    }
                }
            }
            return mediaInfo;
        }
        /// <summary>
        /// Takes the raw bytes of the first embedded picture. Returns null when there is no tag
        /// file or no picture, or when the picture data is null or empty.
        /// </summary>
        private static byte[] GetArtwork(TagLib.File tagFile, string name)
        {
            byte[] artworkBytes = null;
            if (tagFile != null && tagFile.Tag.Pictures.Length > 0)
            {
                TagLib.IPicture thumbnail = tagFile.Tag.Pictures[0];
                byte[] data = thumbnail.Data.Data;
                if (data != null && data.Length > 0)
                {
                    artworkBytes = data;
                }
            }
            return artworkBytes;
        }
    }
}
