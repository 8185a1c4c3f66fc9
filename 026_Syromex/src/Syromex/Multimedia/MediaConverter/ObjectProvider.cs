/*
 * Gathers tag data, media information and a thumbnail for one file from a single seekable stream.
 * TagLib is read first for an embedded picture and for media-type flags. The stream is then
 * rewound, and a remote media info service supplies the profile and, for video, a rendered frame.
 * That frame is encoded as JPEG and replaces the tag picture. The saved start position is restored
 * before each stage, and the finally block releases the remote COM objects and disposes the tag
 * file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using TagLib;

using ZALRELIN.Device;
using Syromex.Multimedia.MediaInfo;
using Syromex.Multimedia.MediaConverter.RemotingUnit;

namespace Syromex.Multimedia.MediaConverter
{
    /// <summary>
    /// Reads meta tags, media information and thumbnails from files.
    /// </summary>
    public static class ObjectProvider
    {
        /// <summary>
        /// Reads the thumbnail from file.
        /// </summary>
        public static bool TryGetThumbnail(MediaItem previousMedia, IO.IFileInfo file, Size thumbnailSize, out byte[] thumbnail)
        {
            IMediaInfoProfile information;
            MediaType demandedMediaType;
            // The thumbnail size is passed through, so the remote stage may render a frame. The
            // result only checks that thumbnail ended non-null, whether it came from the tags or
            // from the remote stage.
            ObjectProvider.TryGetMediaInformation(previousMedia, file, thumbnailSize, out information, out thumbnail, out demandedMediaType);
            return thumbnail != null;
        }

        /// <summary>
        /// Reads meta tag&amp;media information from file.
        /// </summary>
        public static bool TryGetMediaInformation(MediaItem previousMedia, IO.IFileInfo file, out IMediaInfoProfile information, out MediaType demandedMediaType)
        {
            byte[] thumbnail;
            // Size.Empty skips the remote frame, though an embedded tag picture is still read into
            // the discarded array.
            ObjectProvider.TryGetMediaInformation(previousMedia, file, Size.Empty, out information, out thumbnail, out demandedMediaType);
            return information != null;
        }

        /// <summary>
        /// Reads meta tag&amp;thumbnail from file.
        /// </summary>
        public static bool TryGetMediaInformation(MediaItem previousMedia, IO.IFileInfo file, Size thumbnailSize, out IMediaInfoProfile information, out byte[] thumbnail, out MediaType demandedMediaType)
        {
            // Every output is set first, so each early return leaves them defined.
            demandedMediaType = default(MediaType);

            information = null;
            thumbnail = null;
            // Made seekable because both TagLib and the remote stage rewind the stream.
            using (Stream source = StreamHelper.ToSeekableStream(file.Open(FileOptions.RandomAccess)))
            {
                string format = FileFormatHelper.GetFormat(file);
                // Start position restored before each later stage, since reading tags moves the
                // stream.
                long sourcePosition = source.Position;

                #region Meta
                /// [-- Meta --]
                /// [-- Read Meta --]
                TagLib.File metaFile = null;
                try
                {
                    // A failure here is logged and leaves metaFile null, so no type flags come
                    // from the tags and only the remote stage can produce a result.
                    metaFile = Syromex.Multimedia.MetaTags.StreamMetaFile.Create(format, source);
                    thumbnail = ObjectProvider.TryGetThumbnail(metaFile, format);
                }
                catch (Exception exception)
                {
                    LoggingHelper.DoLog(exception);
                }

                /// [-- Support --]
                /// [-- Verify zalrelin.mediatype with format --]
                if (previousMedia != null)
                {
                    // A damaged previous item stops here with false, before any remote call.
                    if (previousMedia.isDamaged)
                    {
                        return false;
                    }
                }
                if (metaFile != null)
                {
                    // Each TagLib media type adds its own flag; for example, a file tagged with
                    // audio and video yields Audio | Video.
                    if ((metaFile.Properties.MediaTypes & TagLib.MediaTypes.Video) == TagLib.MediaTypes.Video)
                    {
                        demandedMediaType |= MediaType.Video;
                    }
                    if ((metaFile.Properties.MediaTypes & TagLib.MediaTypes.Audio) == TagLib.MediaTypes.Audio)
                    {
                        demandedMediaType |= MediaType.Audio;
                    }
                    if ((metaFile.Properties.MediaTypes & TagLib.MediaTypes.Picture) == TagLib.MediaTypes.Picture)
                    {
                        demandedMediaType |= MediaType.Image;
                    }
                    if ((metaFile.Properties.MediaTypes & TagLib.MediaTypes.MetaSampleTimedPreference) == TagLib.MediaTypes.MetaSampleTimedPreference)
                    {
                        demandedMediaType |= MediaType.Playlist;
                    }
                }
                #endregion
                /// [++ Meta ++]

                source.Position = sourcePosition;
                #region MediaInfo
                /// 1> Remote
                RemoteDescriptorState remoteDescriptorFlag = default(RemoteDescriptorState);
                IRemoteMediaInfo mediaInfo = null;
                try
                {
                    mediaInfo = RemotingEnvironment.GetMediaInfo();
                    // When a descriptor exists, its State is kept to choose how mediaInfo is
                    // released in the finally block.
                    RemoteDescriptor descriptor = RemotingEnvironment.TryDerefRemoteDescriptor(mediaInfo);
                    if (descriptor != null)
                    {
                        remoteDescriptorFlag = descriptor.State;
                    }

                    IMediaSource proquired = new StreamMediaSource(source, format, false);
                    IMediaInfoProfile information1 = mediaInfo.GetMediaInfo(format, proquired, MediaInfoFlags.Default, MediaInfoTargetType.Inherit);
                    if (information1 != null)
                    {
                        // A COM result is wrapped in a MediaInfoProfile and its wrapper released
                        // at once; a managed result is used directly.
                        if (Marshal.IsComObject(information1))
                        {
                            information = new MediaInfoProfile(information1);
                            RCWKiller.Release(information1);
                        }
                        else
                        {
                            information = information1;
                        }

                        if (information.VideoProfile != null)
                        {
                            // This is plain assignment, not OR: a video profile replaces the tag
                            // flags with exactly Video, so Audio | Video becomes Video.
                            demandedMediaType = MediaType.Video;
                        }
                    }
                    // Checked again after the remote call; returning here still runs the finally
                    // block.
                    if ((previousMedia != null) && previousMedia.isDamaged)
                    {
                        return false;
                    }

                    /// 2> Generate Thumbnail
                    if ((information != null) && ((demandedMediaType == MediaType.Video) || (demandedMediaType == (MediaType.Audio | MediaType.Video))))
                    {
                        // A frame is rendered only for a Video or Audio | Video result with a
                        // requested size. For example, tags of Audio | Video with no remote video
                        // profile still qualify, while Audio alone does not.
                        if (!thumbnailSize.IsEmpty)
                        {
                            // Rewound because the first remote call read from the stream.
                            source.Position = sourcePosition;
                            proquired = new StreamMediaSource(source, format, false);
                            double clipOffset = 0d;
                            IFilmstrip clip = mediaInfo.GetThumbnail(format, proquired, thumbnailSize.Width, thumbnailSize.Height, MediaInfoTargetType.Inherit, ref clipOffset);
                            if (clip != null)
                            {
                                using (Image image = MirageProvider.GetParseOutImage(clip))
                                {
                                    // The rendered frame is encoded as JPEG and replaces any
                                    // picture taken from the tags; when clip is null, the tag
                                    // picture stays.
                                    thumbnail = ThumbnailProvider.TryGetThumbnailBytes(image, ImageFormat.Jpeg);
                                }
                                RCWKiller.Release(clip);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Remote errors are traced, not rethrown; information set before the error is
                    // still returned.
                    LoggingHelper.DoTrace("PROCESS_MEDIAINFO_EXCEPTION", exception);
                }
                finally
                {
                    source.Position = sourcePosition;

                    /// [-- MediaInfo --]
                    if (mediaInfo != null)
                    {
                        /// [-- Try release the remote object (MediaInfo) --]
                        if ((remoteDescriptorFlag != default(RemoteDescriptorState)) && Marshal.IsComObject(mediaInfo))
                        {
                            // With a known descriptor state, the COM wrapper is fully released,
                            // dropping all its references at once; otherwise RCWKiller handles it.
                            int count = Marshal.FinalReleaseComObject(mediaInfo);
                        }
                        else
                        {
                            RCWKiller.Release(mediaInfo);
                        }
                    }
                    if (metaFile != null)
                    {
                        metaFile.Dispose();
                    }
                }
                #endregion
                /// [++ MediaInfo ++]
            }
            // True whenever a profile was obtained, even if the thumbnail step failed.
            return information != null;
        }


        /// <summary>
        /// Gets the first embedded picture of the meta file.
        /// </summary>
        private static byte[] TryGetThumbnail(TagLib.File metaFile, String extension)
        {
            // Starts from ThumbnailCreator.Empty, which is returned when the tag has no picture or
            // the picture data is null or empty.
            byte[] thumbnail = ThumbnailCreator.Empty;
            if (metaFile != null)
            {
                if (metaFile.Tag.Pictures.Length > 0)
                {
                    // Only the first embedded picture is used.
                    TagLib.IPicture picture = metaFile.Tag.Pictures[0];
                    byte[] bytes = picture.Data.Data;
                    if (bytes != null)
                    {
                        if (bytes.Length > 0)
                        {
                            thumbnail = bytes;
                        }
                    }
                }
            }
            return thumbnail;
        }
    }
}
