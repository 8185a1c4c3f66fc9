/*
 * Turns a source media stream into a filled iPodMedia record and a target file path on the device,
 * and checks free space before a sync. ParseMediaStream drives the flow. It reads tags with TagLib
 * and falls back to a COM media-info service when tags are missing or the file is video. It then
 * calls FillMediaInfo to copy metadata, GetMeidaLocation to pick a random Fnn/XXXX path, and
 * GetArtwork to get a cover or video thumbnail. All these steps share the source stream, and its
 * position is put back after each reader. locationList carries state across calls: every chosen
 * location is added to it so that later files avoid it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZALRELIN.Device.IOS.iPod;
using System.Drawing;
using ZALRELIN.Common;
using System.IO;
using Syromex.Multimedia;
using Syromex.Multimedia.MediaInfo;
using AbstractMetaFile = TagLib.File;
using Syromex.COM;

namespace ZALRELIN.Device.IOS.COM
{
    internal static class iPodMediaDataManger
    {
        /// <summary>
        /// Returns false and leaves media untouched when neither TagLib nor the media-info service
        /// can read the stream. Otherwise it returns true, even if artwork or some metadata failed,
        /// because those errors are only logged. artwork stays null unless a picture or thumbnail
        /// was obtained, and the stream is not closed.
        /// </summary>
        public static bool ParseMediaStream(iPodMedia media, string fileName, Stream srcStream, MediaDBCategoryType category, string driveName, List<string> locationList, out System.Drawing.Bitmap artwork)
        {
            artwork = null;
            // Remembered so that every reader below starts from the position where the caller left
            // the stream.
            long originalPosition = srcStream.Position;
            AbstractMetaFile tagFile = NanoCommonMethods.CreateTagFile(fileName, srcStream);
            srcStream.Position = originalPosition;

            IMediaFileInfo fileInfo = null;
            // The service is queried when TagLib failed or when TagLib reports video, so that
            // video files can get stream details such as resolution.
            if (tagFile == null || (tagFile.Properties.MediaTypes & MediaTypes.Video) == MediaTypes.Video)
            {
                IRemoteMediaInfo remoteMediaInfo = null;
                try
                {
                    remoteMediaInfo = RemoteMediaInfoHelper.CreateInstance();
                    // The result is copied into a managed MediaFileInfo so that the COM object can
                    // be released at once.
                    IMediaFileInfo mediaFileInfo = remoteMediaInfo.GetMediaInfo(fileName, new ComStreamProvider(srcStream, fileName, false), FILE_TYPE.UNKNOWN, DEC_MODEL.Inner);
                    if (mediaFileInfo != null)
                    {
                        fileInfo = new MediaFileInfo(mediaFileInfo);
                        COMHelper.DisposeComObject(mediaFileInfo);
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("Get MediaInfo Exception:{0}", ex.StackTrace), LogLevel.Error);
                }
                finally
                {
                    // Runs even on failure, so the next step sees the original position and the
                    // service object is released.
                    srcStream.Position = originalPosition;
                    COMHelper.DisposeComObject(remoteMediaInfo);
                }
            }

            if (tagFile != null || fileInfo != null)
            {
                // The whole stream length is used, whatever the current position.
                media.FileSize = srcStream.Length;
                FillMediaInfo(media, fileName, tagFile, fileInfo, category);
                media.BaseLocationId = 1;
                // Reserves a new random location and records it in locationList; the extension
                // keeps the source file's case.
                media.Location = GetMeidaLocation(Path.GetExtension(fileName), locationList);
                // Example: driveName "E:\" and location "F07/QWER.mp3" give
                // "E:\iPod_Control\Music\F07\QWER.mp3" on Windows, where the slashes become
                // backslashes.
                media.Path = Path.Combine(driveName, ("iPod_Control/Music/" + media.Location).Replace('/', Path.DirectorySeparatorChar));
                string dirForSave = Path.GetDirectoryName(media.Path);
                // The folder is created now, so media.Path's directory exists when this method
                // returns.
                if (!Directory.Exists(dirForSave))
                {
                    Directory.CreateDirectory(dirForSave);
                }
                // 提取artwork
                try
                {
                    // Passes the MediaType that FillMediaInfo just set, so a thumbnail is tried
                    // only for files it classified as video.
                    artwork = GetArtwork(tagFile, fileName, srcStream, media.MediaType);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("Get ArtWork Exception:{0}", ex.StackTrace), LogLevel.Error);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The first embedded tag picture wins. Only when the tag file is missing or has no
        /// pictures is the media-info service asked, and then only for a type equal to Video. An
        /// embedded picture with no data gives null without trying the fallback.
        /// </summary>
        private static System.Drawing.Bitmap GetArtwork(AbstractMetaFile tagFile, string name, Stream srcStream, MediaDBType type)
        {
            System.Drawing.Bitmap artwork = null;

            if (tagFile != null && tagFile.Tag.Pictures.Length > 0)
            {
                IPicture picture = tagFile.Tag.Pictures[0];
                byte[] data = picture.Data.Data;
                if (data != null && data.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(data))
                    {
                        // The decoded image is copied into a new Bitmap because an Image from
                        // FromStream needs its stream open for its whole lifetime, and the
                        // MemoryStream is disposed here.
                        using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                        {
                            artwork = new System.Drawing.Bitmap(image);
                        }
                    }
                }
            }
            else
            {
                IRemoteMediaInfo remoteMediaInfo = null;
                long originalPosition = srcStream.Position;
                try
                {
                    // Rewound to the start for the thumbnail request, unlike the metadata reads,
                    // which begin at the caller's position; the finally block puts the caller's
                    // position back.
                    srcStream.Position = 0;

                    remoteMediaInfo = RemoteMediaInfoHelper.CreateInstance();
                    // This is an exact comparison, so a type with both the Video and Audio flags
                    // gets no thumbnail.
                    if (artwork == null && type == MediaDBType.Video)
                    {
                        double outRatio = 0;
                        // Requests a 480x240 thumbnail; the call fills outRatio, which is not used
                        // here.
                        IMarshalBitmapData marshalBitmapData = remoteMediaInfo.GetThumbnail(name, new ComStreamProvider(srcStream, name, false), 480, 240, DEC_MODEL.Inner, ref outRatio);
                        if (marshalBitmapData != null)
                        {
                            using (System.Drawing.Bitmap bitmap = MarshalBitmapData.ToBitmap(marshalBitmapData))
                            {
                                // Copied into an independent Bitmap before the converted bitmap
                                // and the COM data are released.
                                artwork = new System.Drawing.Bitmap(bitmap);
                            }
                            COMHelper.DisposeComObject(marshalBitmapData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("Get MediaInfo Exception:{0}", ex.StackTrace), LogLevel.Error);
                }
                finally
                {
                    srcStream.Position = originalPosition;
                    COMHelper.DisposeComObject(remoteMediaInfo);
                }
            }
            return artwork;
        }

        /// <summary>
        /// Loops until it builds a location not already in locationList, then adds it, so a list
        /// reused across calls never gives out the same relative path twice. Example: digits 3 and
        /// 7, letters QWER and ".mp3" give "F37/QWER.mp3". An empty extension gives a name with no
        /// dot.
        /// </summary>
        private static string GetMeidaLocation(string extension, List<string> locationList)
        {
            bool b = true;
            string locationType = string.Empty;
            while (b)
            {
                // generate F00 ~ F99
                Random ran = new Random(Guid.NewGuid().GetHashCode());
                string dirName = string.Format("F{0}{1}", ran.Next(0, 10), ran.Next(0, 10));
                string str = FindUniqueMediaPath();
                // get unique name
                string fileName = str + extension;
                // pick a random dir for the file
                locationType = dirName + "/" + fileName;
                // Only locationList is checked, not the files already on the device.
                b = locationList.Contains(locationType);
            }
            locationList.Add(locationType);
            return locationType;
        }

        /// <summary>
        /// Builds four upper-case letters, each from Next(65, 91), which gives codes 65 to 90, 'A'
        /// to 'Z'.
        /// </summary>
        private static string FindUniqueMediaPath()
        {
            string str = string.Empty;
            Random ran = new Random(Guid.NewGuid().GetHashCode());
            for (int index = 0; index < 4; ++index)
            {
                int num = ran.Next(65, 91);
                str += ((char)num).ToString();
            }
            return str;
        }

        /// <summary>
        /// Defaults come from the file name first, then tag values overwrite them, then media-info
        /// values overwrite duration, sample rate and media type. Everything runs inside one try,
        /// so any exception, including one from SetMediaType, is only logged, leaving the fields
        /// set before it in place and NanoType unchanged.
        /// </summary>
        private static void FillMediaInfo(iPodMedia media, string name, AbstractMetaFile tagFile, IMediaFileInfo mediaFileInfo, MediaDBCategoryType category)
        {
            try
            {
                media.Category = category;
                // The file name without its extension is the fallback title and sort title when
                // the tag has no title.
                media.Name = Path.GetFileNameWithoutExtension(name);
                media.SortName = media.Name;
                // Podcasts and iTunes U items get the title as their album. The tag block below
                // may replace it, and it applies this rule again when both album tags are empty.
                if (media.Category == MediaDBCategoryType.iTunesU || media.Category == MediaDBCategoryType.Podcast)
                {
                    media.SortAlbum = media.Album = media.Name;
                }
                // Audio is the default kind when there is no tag file; the media-info block below
                // may still change it.
                media.MediaType = MediaDBType.Audio;

                if (tagFile != null)
                {
                    media.Bitrate = tagFile.Properties.AudioBitrate;
                    media.SampleRate = tagFile.Properties.AudioSampleRate;
                    // These plain assignments can set null and so replace the defaults above.
                    media.Album = tagFile.Tag.Album;
                    media.SortAlbum = tagFile.Tag.AlbumSort;
                    if (!string.IsNullOrEmpty(tagFile.Tag.Title))
                    {
                        media.Name = tagFile.Tag.Title;
                        string sortName = tagFile.Tag.TitleSort;
                        if (!string.IsNullOrEmpty(sortName))
                        {
                            media.SortName = sortName;
                        }
                        else
                        {
                            media.SortName = media.Name;
                        }
                    }
                    // Multi-value tags are joined with "/", so performers A and B become "A/B".
                    media.AlbumArtist = ConvertArrayToStr(tagFile.Tag.AlbumArtists);
                    media.SortAlbumArist = ConvertArrayToStr(tagFile.Tag.AlbumArtistsSort);
                    media.Artist = ConvertArrayToStr(tagFile.Tag.Performers);
                    media.SortArtist = ConvertArrayToStr(tagFile.Tag.PerformersSort);
                    // Outside TV shows, each missing sort name is copied from its display name,
                    // and the virtual artist pair falls back on whichever of album artist and
                    // artist is present.
                    if (media.Category != MediaDBCategoryType.TVShow)
                    {
                        if (string.IsNullOrEmpty(media.SortArtist) && !string.IsNullOrEmpty(media.Artist))
                        {
                            media.SortArtist = media.Artist;
                        }
                        if (string.IsNullOrEmpty(media.SortAlbumArist) && !string.IsNullOrEmpty(media.AlbumArtist))
                        {
                            media.SortAlbumArist = media.AlbumArtist;
                        }
                        // With only an artist, both virtual names take the artist; with only an
                        // album artist, both take it; with both present, each keeps its own. With
                        // both missing, the virtual names are left as they were.
                        if (string.IsNullOrEmpty(media.AlbumArtist) && !string.IsNullOrEmpty(media.Artist))
                        {
                            media.VirtualAlbumArtist = media.Artist;
                            media.VirtualArtist = media.Artist;
                        }
                        else if (!string.IsNullOrEmpty(media.AlbumArtist) && string.IsNullOrEmpty(media.Artist))
                        {
                            media.VirtualArtist = media.AlbumArtist;
                            media.VirtualAlbumArtist = media.AlbumArtist;
                        }
                        else if (!string.IsNullOrEmpty(media.AlbumArtist) && !string.IsNullOrEmpty(media.Artist))
                        {
                            media.VirtualAlbumArtist = media.AlbumArtist;
                            media.VirtualArtist = media.Artist;
                        }
                        else if (!string.IsNullOrEmpty(media.AlbumArtist) && !string.IsNullOrEmpty(media.Artist))
                        {
                            media.VirtualArtist = media.VirtualAlbumArtist = null;
                        }
                        // Virtual sort names prefer the tagged sort name and otherwise use the
                        // virtual display name.
                        if (!string.IsNullOrEmpty(media.SortArtist))
                        {
                            media.VirtualSortArtist = media.SortArtist;
                        }
                        else
                        {
                            media.VirtualSortArtist = media.VirtualArtist;
                        }
                        if (!string.IsNullOrEmpty(media.SortAlbumArist))
                        {
                            media.VirtualSortAlbumArtist = media.SortAlbumArist;
                        }
                        else
                        {
                            media.VirtualSortAlbumArtist = media.VirtualAlbumArtist;
                        }
                    }
                    else  // tv show
                    {
                        // For TV shows a missing artist becomes the title, and the virtual fields
                        // below are filled from it.
                        if (string.IsNullOrEmpty(media.Artist))
                        {
                            media.Artist = media.Name;
                        }
                        if (string.IsNullOrEmpty(media.SortArtist))
                        {
                            media.SortArtist = media.Artist;
                        }
                        media.VirtualArtist = media.Artist;
                        media.VirtualSortArtist = media.SortArtist;
                        if (string.IsNullOrEmpty(media.AlbumArtist))
                        {
                            media.VirtualAlbumArtist = media.Artist;
                        }
                        else
                        {
                            media.VirtualAlbumArtist = media.AlbumArtist;
                        }
                        if (string.IsNullOrEmpty(media.SortAlbumArist))
                        {
                            // With no album-artist sort tag, it copies AlbumArtist, which may be
                            // empty, and the virtual sort name follows the virtual album artist.
                            media.SortAlbumArist = media.AlbumArtist;
                            media.VirtualSortAlbumArtist = media.VirtualAlbumArtist;
                        }
                        else
                        {
                            media.VirtualSortAlbumArtist = media.SortAlbumArist;
                        }
                    }

                    media.Comments = tagFile.Tag.Comment;
                    // Rating always starts at 0, whatever the tag holds.
                    media.Rating = 0;
                    media.Composer = tagFile.Tag.FirstComposer;
                    media.SortComposer = tagFile.Tag.FirstComposerSort;
                    if (!string.IsNullOrEmpty(media.Composer) && string.IsNullOrEmpty(media.SortComposer))
                    {
                        media.SortComposer = media.Composer;
                    }
                    // The added time is the time of parsing, not a tag value.
                    media.AddedTime = System.DateTime.Now;
                    media.Description = tagFile.Properties.Description;
                    media.Duration = tagFile.Properties.Duration.TotalMilliseconds;
                    // Album and its sort name fill each other. For podcasts and iTunes U with both
                    // empty, the title is used again because the tag assignments above replaced
                    // the earlier default.
                    if (!string.IsNullOrEmpty(media.Album) && string.IsNullOrEmpty(media.SortAlbum))
                    {
                        media.SortAlbum = media.Album;
                    }
                    else if (string.IsNullOrEmpty(media.Album) && !string.IsNullOrEmpty(media.SortAlbum))
                    {
                        media.Album = media.SortAlbum;
                    }
                    else if (string.IsNullOrEmpty(media.Album) && string.IsNullOrEmpty(media.SortAlbum))
                    {
                        if (media.Category == MediaDBCategoryType.iTunesU || media.Category == MediaDBCategoryType.Podcast)
                        {
                            media.SortAlbum = media.Album = media.Name;
                        }
                    }
                    // TagLib's counts and numbers are unsigned and cast to int here; a value the
                    // tag does not set stays 0.
                    media.DiscCount = (int)tagFile.Tag.DiscCount;
                    media.DiscNumber = (int)tagFile.Tag.Disc;
                    media.Genre = tagFile.Tag.FirstGenre;
                    media.Grouping = tagFile.Tag.Grouping;
                    media.TrackCount = (int)tagFile.Tag.TrackCount;
                    media.TrackNumber = (int)tagFile.Tag.Track;
                    media.Year = (int)tagFile.Tag.Year;

                    //影片
                    media.MediaType = MediaDBType.None;
                    // Starting from None, the type becomes the union of TagLib's flags: a file
                    // with both video and audio is Video | Audio, and one with neither stays None.
                    if ((tagFile.Properties.MediaTypes & MediaTypes.Video) == MediaTypes.Video)
                    {
                        media.MediaType |= MediaDBType.Video;
                    }
                    if ((tagFile.Properties.MediaTypes & MediaTypes.Audio) == MediaTypes.Audio)
                    {
                        media.MediaType |= MediaDBType.Audio;
                    }
                    //Podcast 相关信息
                    TagLib.Tag podcastTag = tagFile.GetTag(TagTypes.Apple);
                    // Podcast fields come from the Apple tag, or from the ID3v2 tag when the file
                    // has no Apple tag.
                    if (podcastTag == null)
                    {
                        // from id3v2
                        podcastTag = tagFile.GetTag(TagTypes.Id3v2);
                    }
                    if (podcastTag != null)
                    {
                        media.FeedURL = podcastTag.FeedUrl;
                        media.ReleasedDate = podcastTag.ReleaseDate;
                        media.PurchasedDate = podcastTag.PurchaseDate;
                    }
                }
                if (mediaFileInfo != null)
                {
                    // When the service answered, its data wins: the type resets to Audio and
                    // becomes Video only if a first video stream is found, replacing any flags
                    // from TagLib.
                    media.MediaType = MediaDBType.Audio;
                    if (mediaFileInfo.Programs.Count > 0)
                    {
                        // Length times 1000 replaces the tag duration. Only the first program and
                        // its first audio and video streams are read.
                        media.Duration = mediaFileInfo.Length * 1000;
                        IMediaProgramInfo programInfo = mediaFileInfo.Programs[0];
                        if (programInfo != null)
                        {
                            if (programInfo.AudioStreams != null && programInfo.AudioStreams.Count > 0)
                            {
                                IMediaAudioInfo audioSteamInfo = programInfo.AudioStreams[0];
                                if (audioSteamInfo != null)
                                {
                                    media.SampleRate = audioSteamInfo.SampleRate;
                                }
                            }
                            if (programInfo.VideoStreams != null && programInfo.VideoStreams.Count > 0)
                            {
                                IMediaVideoInfo videoStreamInfo = programInfo.VideoStreams[0];
                                if (videoStreamInfo != null)
                                {
                                    media.Resolution = new System.Drawing.Size(videoStreamInfo.Width, videoStreamInfo.Height);
                                    media.VideWidth = videoStreamInfo.Width;
                                    media.VideoHeight = videoStreamInfo.Height;
                                    media.MediaType = MediaDBType.Video;
                                }
                            }
                        }
                    }
                }
                //Movie 
                if ((media.MediaType & MediaDBType.Video) == MediaDBType.Video && category == MediaDBCategoryType.Movie)
                {
                    // Only a file with the Video flag in the Movie category counts as a movie;
                    // HomeVideos stays false even though SetMediaType maps it to Movie.
                    media.IsMovie = true;
                }
                else
                {
                    media.IsMovie = false;
                }
                // Done last because it depends on the final MediaType; a combination it does not
                // support throws into the catch below.
                media.NanoType = SetMediaType(category, media.MediaType);
            }
            catch (Exception ex)
            {
                Loger.Write(ex);
            }
        }

        //恢复媒体类型
        private static NanoMediaType SetMediaType(MediaDBCategoryType category, MediaDBType type)
        {
            // Music needs the Audio flag and MusicVideo the Video flag, so Video | Audio passes
            // both. Podcast and iTunes U need exactly Video for the video kind and take the audio
            // kind for anything else, including None. Audiobook needs exactly Audio, while Movie,
            // HomeVideos and TVShow ignore the type.
            switch (category)
            {
                case MediaDBCategoryType.Music:
                    {
                        if ((type & MediaDBType.Audio) == MediaDBType.Audio)
                        {
                            return NanoMediaType.Music;
                        }
                        else
                        {
                            throw new ArgumentException(category.ToString() + type.ToString());
                        }
                    }
                case MediaDBCategoryType.MusicVideo:
                    {
                        if ((type & MediaDBType.Video) == MediaDBType.Video)
                        {
                            return NanoMediaType.MusicVideo;
                        }
                        else
                        {
                            throw new ArgumentException(category.ToString() + type.ToString());
                        }
                    }
                case MediaDBCategoryType.Podcast:
                    {
                        if (type == MediaDBType.Video)
                        {
                            return NanoMediaType.VideoPodcast;
                        }
                        else
                        {
                            return NanoMediaType.AudioPodcast;
                        }
                    }
                case MediaDBCategoryType.iTunesU:
                    {
                        if (type == MediaDBType.Video)
                        {
                            return NanoMediaType.VideoiTunesU;
                        }
                        else
                        {
                            return NanoMediaType.AudioiTunesU;
                        }
                    }
                case MediaDBCategoryType.Audiobook:
                    {
                        if (type == MediaDBType.Audio)
                        {
                            return NanoMediaType.Audiobook;
                        }
                        else
                        {
                            throw new ArgumentException(category.ToString() + type.ToString());
                        }
                    }
                case MediaDBCategoryType.Movie:
                case MediaDBCategoryType.HomeVideos:
                    {
                        return NanoMediaType.Movie;
                    }
                case MediaDBCategoryType.TVShow:
                    {
                        return NanoMediaType.TVShow;
                    }
                default:
                    {
                        // Categories without a case are refused with an ArgumentException.
                        throw new ArgumentException("iDevice can't support this type: " + type);
                    }
            }
        }

        /// <summary>
        /// Joins the non-empty entries with "/" and skips null or empty ones. Examples: ["A", "B"]
        /// gives "A/" and then "A/B"; ["A", "", "B"] gives "A" and then "/B", so "A/B". A null or
        /// empty array gives null, while an array of only empty entries gives an empty string.
        /// </summary>
        private static string ConvertArrayToStr(string[] strArr)
        {
            if (strArr != null && strArr.Length != 0)
            {
                string s = string.Empty;
                for (int i = 0; i < strArr.Length; i++)
                {
                    if (!string.IsNullOrEmpty(strArr[i]))
                    {
                        // A slash is added right after an entry only when the next entry is
                        // non-empty; otherwise the separator goes in front of the next value that
                        // is written.
                        if (i + 1 < strArr.Length && !string.IsNullOrEmpty(strArr[i + 1]))
                        {
                            s += strArr[i] + "/";
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(s))
                            {
                                s += strArr[i];
                            }
                            else
                            {
                                if (s.EndsWith("/"))
                                {
                                    s += strArr[i];
                                }
                                else
                                {
                                    s += "/" + strArr[i];
                                }
                            }
                        }
                    }
                }
                return s;
            }
            else
            {
                return null;
            }
        }

        //when sync, have to check space enough
        public static bool IsSpaceEnough(ZALRELIN.Device.IOS.iPod.iPodDevice device)
        {
            // The space needed is the total size of the files directly in the device's
            // iPod_Control\Artwork folder; subfolders are not counted, and a missing folder gives
            // 0.
            long size = 0;
            string artworkDBDir = System.IO.Path.Combine(device.DevicePath, @"iPod_Control\Artwork");
            if (System.IO.Directory.Exists(artworkDBDir))
            {
                string[] artworkDBFIles = System.IO.Directory.GetFiles(artworkDBDir);
                if (artworkDBFIles != null)
                {
                    foreach (string artworkDB in artworkDBFIles)
                    {
                        FileInfo fileInfo = new FileInfo(artworkDB);
                        size += fileInfo.Length;
                    }
                }
            }

            // Free space is read from the drive that holds Environment.SystemDirectory, not from
            // the device path, and the result is true only when that space is more than the
            // artwork total.
            DriveInfo info = new DriveInfo(Directory.GetDirectoryRoot(Environment.SystemDirectory));
            if (info.AvailableFreeSpace > size)
            {
                return true;
            }

            return false;
        }
    }
}
