/*
 * Prepares an iPodTrack for a file being added to the device. CopyFile reads tags with TagLib and
 * asks a remote media-info service when TagLib fails or finds video. CreateDateBaseData then fills
 * the track's metadata, sort and Virtual artist fields and its file type. CopyFile next assigns a
 * device Location through GetPodPath, derives the local path kept in m_szThunmbnail from it,
 * creates that folder and tries GetImage for cover art or a thumbnail. Each reader restores the
 * stream's position afterwards, so one Stream serves all steps, and the name list passed in is
 * shared state that GetPodPath both checks and appends to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using TagLib;
using Syromex.Multimedia.MediaInfo;
using System.Drawing;

namespace iPodDevice
{
    #region Add New File
    static class AddNewFile
    {
        /// <summary>
        /// Used only as a prefix on the device path to build the local path; changing it changes
        /// where local files are placed.
        /// </summary>
        const string invalidStr = "#XXX";

        /// <summary>
        /// Returns true when TagLib or the remote service gave metadata, after filling iTrack and
        /// adding exactly one entry to fileName. Returns false, leaving iTrack and fileName
        /// untouched, when both fail. picture stays null unless GetImage produced one, and a
        /// failure there does not change the result. fileStream must be seekable, because its
        /// Position is saved and restored around every read.
        /// </summary>
        public static bool CopyFile(iPodTrack iTrack, string pcFilePath, Stream fileStream, MediaTypeFlag flag, string targetDir, List<string> fileName, out Bitmap picture)
        {
            picture = null;
            // Saved so the caller's position survives the TagLib read; the same value is restored
            // after the remote call as well.
            long tempPos = fileStream.Position;
            TagLib.File file = MataFileExtend.OpenMetaTag(pcFilePath, fileStream);
            fileStream.Position = tempPos;
            IMediaInfo mediaInfo = null;
            // The remote service is used when TagLib cannot open the file or reports video,
            // because video width, height and the first-video-stream check in CreateDateBaseData
            // come only from that remote info.
            if (file == null || (file.Properties.MediaTypes & TagLib.MediaTypes.Video) == TagLib.MediaTypes.Video)
            {
                IRemoteMediaInfo service = null;
                
                try
                {
                    service = HelperExtend.GetService();
                    IMediaInfo remoteInfo = service.GetMediaInfo(pcFilePath, new StreamWrapper(fileStream, pcFilePath, false), MIMExfrom.defalut, MediaInfoFlags.Video | MediaInfoFlags.Audio | MediaInfoFlags.Simple);
                    if (remoteInfo != null)
                    {
                        mediaInfo = new MediaInfo(remoteInfo);
                        // remoteInfo is released as soon as mediaInfo has been built from it;
                        // nothing below touches remoteInfo.
                        WUL.Misc.BaseUtils.ReleaseObject(remoteInfo);
                    }
                }
                catch (Exception e2)
                {
                    // Service failures are only logged: mediaInfo stays null and the call can
                    // still succeed on TagLib data alone.
                    LogHelperR.GetInstance().Inset(string.Format("copyFile, an error occurred while get finedle info, callstack is {0}", e2.StackTrace), EnumLogType.LOGLEVEL_WARN);
                }
                finally
                {
                    // Runs on success and failure alike, so a partial read by the service cannot
                    // leave the stream moved, and the service reference is always handed to
                    // ReleaseObject.
                    fileStream.Position = tempPos;
                    WUL.Misc.BaseUtils.ReleaseObject(service);
                }
            }

            if (file != null || mediaInfo != null)
            {
                // Block size is the whole stream length, regardless of the current position.
                iTrack.m_dwBlockSize = fileStream.Length;
                // Must run before GetImage, because it sets iTrack.mediaIconFlags, which decides
                // whether a video thumbnail is requested.
                CreateDateBaseData(iTrack, pcFilePath, file, mediaInfo, flag);

                iTrack.BaseLocationId = 1;
                // GetPodPath appends the chosen path to fileName, so the list grows by one on each
                // successful call.
                iTrack.Location = GetPodPath(Path.GetExtension(pcFilePath), fileName);
                // Prefixing the marker keeps the local copy under its own folder, and the device
                // path's '/' becomes the local separator; its ':' is dropped. With extension ".mp3"
                // the device path ":07/ABCD.mp3" gives targetDir\#XXX07\ABCD.mp3 when the separator
                // constant is "/".
                iTrack.m_szThunmbnail = Path.Combine(targetDir, string.Concat(invalidStr, iTrack.Location).Replace(":", string.Empty).Replace('/', Path.DirectorySeparatorChar));
                // Creating the folder here leaves the path in m_szThunmbnail ready to be written;
                // CreateDirectory also creates any missing parent folders.
                string strRealTargetDir = Path.GetDirectoryName(iTrack.m_szThunmbnail);
                if (!Directory.Exists(strRealTargetDir))
                {
                    DirectoryInfo info = Directory.CreateDirectory(strRealTargetDir);
                }
             
                try
                {
                    // Art is optional: any exception, such as an undecodable embedded picture, is
                    // logged and the method still returns true with picture null.
                    picture = GetImage(file, pcFilePath, fileStream, iTrack.mediaIconFlags);

                } 
                catch(Exception ex) {
                    LogHelperR.GetInstance().Inset(string.Format("get the image of file faield,callstack is {0}",ex.StackTrace),EnumLogType.LOGLEVEL_WARN);
                }
              
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers the first picture embedded in the tags. Only when that gives no bitmap and
        /// mediaIconFlags is exactly Video does it request a 480 by 240 thumbnail from the remote
        /// service, so a track flagged Video|Audio gets none. Returns null when neither source
        /// yields an image.
        /// </summary>
        private static Bitmap GetImage(TagLib.File file, string pcFilePath, Stream fileStream, MediaIconFlags mediaIconFlags)
        {
            Bitmap image = null;
            if (file != null)
            {
                if (file.Tag.Pictures.GetLength(0) > 0)
                {
                    TagLib.IPicture filePicture = file.Tag.Pictures[0];
                    byte[] fileResource = filePicture.Data.Data;
                   
                    if (fileResource != null && (fileResource.Length > 0))
                    {
                        // The decoded image is copied into a new Bitmap before the MemoryStream is
                        // disposed, because a GDI+ image loaded from a stream needs that stream
                        // open for its whole lifetime.
                        using (MemoryStream stream = new MemoryStream(fileResource))
                        {
                            using (var fileImage = Image.FromStream(stream))
                            {
                                image = new Bitmap(fileImage);
                            }                           
                        }
                    }
                }               

            }
           
            // The service is acquired even when an embedded picture was found; the stream is
            // rewound to 0 for it and restored in finally.
            IRemoteMediaInfo service = null;
            long tempPos = fileStream.Position;
            try
            {
                fileStream.Position = 0;
                service = HelperExtend.GetService();
                if (image == null && mediaIconFlags == MediaIconFlags.Video)
                {
                    // Passed by ref to GetThumbnail; its value after the call is not used.
                    double dPosition = 0.0;
                    var bitmap = service.GetThumbnail(pcFilePath, new StreamWrapper(fileStream, pcFilePath, false), 480, 240, MediaInfoFlags.Video | MediaInfoFlags.Audio | MediaInfoFlags.Simple, ref dPosition);
                    if (bitmap != null)
                    {
                        // The helper's bitmap is copied into a new Bitmap and disposed, and the
                        // remote bitmap is released, so the returned image depends on neither.
                        using (var image1 = ThumbnailHelper.GetBitmap(bitmap))
                        {
                            image = new Bitmap(image1);
                        }
                       
                        WUL.Misc.BaseUtils.ReleaseObject(bitmap);
                    }
                }
            }
            catch (Exception e4)
            {
                LogHelperR.GetInstance().Inset(string.Format("copyFile, an error occurred while get finedle info, callstack is {0}", e4.StackTrace), EnumLogType.LOGLEVEL_WARN);
            }
            finally
            {
                fileStream.Position = tempPos;
                WUL.Misc.BaseUtils.ReleaseObject(service);
            }

            return image;
        }

    
        /// <summary>
        /// Builds ':' + two random digits + StringOFFile + four random capital letters + the
        /// extension, retrying until the result is not in NameList. Digits 0 and 7, letters ABCD
        /// and extension '.mp3' give ':07' + StringOFFile + 'ABCD.mp3'. There are 100 folders and
        /// 26^4 names, 45,697,600 paths per extension. The check is case-sensitive, so '.MP3' and
        /// '.mp3' never collide.
        /// </summary>
        private static string GetPodPath(string pcFilePathExtension, List<string> NameList)
        {
            bool bConflict = true;
            string validName = string.Empty;
            while (bConflict)
            {
                Guid guid = Guid.NewGuid();
                // Seeding each Random from a new Guid's hash gives distinct seeds to instances
                // created in quick succession, which time-based default seeding may not.
                Random random = new Random(guid.GetHashCode());
                string DirName = string.Format(":{0}{1}", random.Next(0, 10), random.Next(0, 10));
                string name = string.Concat(GetTransString(), pcFilePathExtension);
                validName = DirName + StringInfoExtend.StringOFFile +  name;
                bConflict = NameList.Contains(validName);
            }
            NameList.Add(validName);
            return validName;
        }


        /// <summary>
        /// Returns four characters, each from codes 65 to 90 inclusive (Next excludes its upper
        /// bound 91), that is capitals A to Z.
        /// </summary>
        private static string GetTransString()
        {
            string result = string.Empty;           
            Random random = new Random(Guid.NewGuid().GetHashCode());
            for (int i = 0; i < 4; i++)
            {
                int randomChar = random.Next(65, 91);
                result = string.Concat(result, ((char)randomChar).ToString());
            }
            return result;
        }

        /// <summary>
        /// Fills track in layers: file-name defaults, then TagLib values when file is not null,
        /// then stream details from info when present, with later layers overwriting earlier ones.
        /// One try wraps everything, so an exception partway leaves the fields set so far, is
        /// logged and not rethrown, and CopyFile still returns true. That includes GetFileType's
        /// ArgumentException, after which FileType keeps its previous value.
        /// </summary>
        private static void CreateDateBaseData(iPodTrack track, string pcFilePath, TagLib.File file, IMediaInfo info, MediaTypeFlag flag)
        {
            try
            {
                track.iPodFlag = flag;
                track.m_szFilename = Path.GetFileNameWithoutExtension(pcFilePath);
                track.SortName = track.m_szFilename;
                // Podcast and iTunes U items start with the file name as album; an empty tag album
                // can overwrite this below, which is why the album reconciliation applies the same
                // fallback again.
                if ((track.iPodFlag == MediaTypeFlag.ITunesU) || (track.iPodFlag == MediaTypeFlag.Podcast))
                {
                    string nameStr = track.m_szFilename;
                    track.SortAlbum = nameStr;
                    track.m_szAlbum = nameStr;
                }
                // Default used when neither source describes streams; both branches below replace
                // it.
                track.mediaIconFlags = MediaIconFlags.Audio;
                if (file != null)
                {
                    // Audio
                    track.m_dwBitRate = file.Properties.AudioBitrate;
                    track.m_dwSampleRate = file.Properties.AudioSampleRate;

                    track.m_szAlbum = file.Tag.Album;
                    track.SortAlbum = file.Tag.AlbumSort;
                    // A tag title replaces the file-name default only when non-empty; SortName
                    // then takes TitleSort or, failing that, the title. Without a title SortName
                    // stays the file name.
                    if (!string.IsNullOrEmpty(file.Tag.Title))
                    {
                        track.m_szFilename = file.Tag.Title;
                        string str = file.Tag.TitleSort;
                        if (!string.IsNullOrEmpty(str))
                        {
                            track.SortName = str;
                        }
                        else
                        {
                            track.SortName = track.m_szFilename;
                        }
                    }
                    // ConvertArray flattens the multi-valued tag fields and yields null for a
                    // missing or empty array.
                    track.AlbumArtist = ConvertArray(file.Tag.AlbumArtists);
                    track.SortAlbumArtist = ConvertArray(file.Tag.AlbumArtistsSort);
                    track.m_LeadPerformer = ConvertArray(file.Tag.Performers);
                    track.SortArtist = ConvertArray(file.Tag.PerformersSort);
                    // For non-external media, sort fields fall back to their display values and
                    // the Virtual fields take whichever of album artist and performer exists.
                    // Example: empty AlbumArtist and performer 'X' set both VirtualAlbumArtist and
                    // VirtualArtist to 'X'. When both are empty no case matches and the Virtual
                    // artist fields keep their earlier values.
                    if (track.iPodFlag != MediaTypeFlag.ExternalMedia)
                    {
                        if (string.IsNullOrEmpty(track.SortArtist))
                        {
                            if (!string.IsNullOrEmpty(track.m_LeadPerformer))
                            {
                                track.SortArtist = track.m_LeadPerformer;
                            }
                        }
                        if (string.IsNullOrEmpty(track.SortAlbumArtist))
                        {
                            if (!string.IsNullOrEmpty(track.AlbumArtist))
                            {
                                track.SortAlbumArtist = track.AlbumArtist;
                            }
                        }
                        if (string.IsNullOrEmpty(track.AlbumArtist) && !string.IsNullOrEmpty(track.m_LeadPerformer))
                        {
                            track.VirtualAlbumArtist = track.m_LeadPerformer;
                            track.VirtualArtist = track.m_LeadPerformer;
                        }
                        else if (!string.IsNullOrEmpty(track.AlbumArtist) && string.IsNullOrEmpty(track.m_LeadPerformer))
                        {
                            track.VirtualArtist = track.AlbumArtist;
                            track.VirtualAlbumArtist = track.AlbumArtist;
                        }
                        else if (!string.IsNullOrEmpty(track.AlbumArtist) && !string.IsNullOrEmpty(track.m_LeadPerformer))
                        {
                            track.VirtualAlbumArtist = track.AlbumArtist;
                            track.VirtualArtist = track.m_LeadPerformer;
                        }
                        // A missing sort artist falls back to VirtualArtist, so it may come from
                        // the album artist rather than the performer.
                        if (!string.IsNullOrEmpty(track.SortArtist))
                        {
                            track.VirtualSortArtist = track.SortArtist;
                        }
                        else
                        {
                            track.VirtualSortArtist = track.VirtualArtist;
                        }
                        if (!string.IsNullOrEmpty(track.SortAlbumArtist))
                        {
                            track.VirtualSortAlbumArtist = track.SortAlbumArtist;
                        }
                        else
                        {
                            track.VirtualSortAlbumArtist = track.VirtualAlbumArtist;
                        }
                    }
                    else
                    {
                        // External media always ends up with a performer: the title or file name
                        // stands in when the tag has none, and the sort and Virtual fields are
                        // derived from it.
                        if (string.IsNullOrEmpty(track.m_LeadPerformer))
                        {
                            track.m_LeadPerformer = track.m_szFilename;
                        }
                        if (string.IsNullOrEmpty(track.SortArtist))
                        {
                            track.SortArtist = track.m_LeadPerformer;
                        }
                        track.VirtualArtist = track.m_LeadPerformer;
                        track.VirtualSortArtist = track.SortArtist;
                        if (string.IsNullOrEmpty(track.AlbumArtist))
                        {
                            track.VirtualAlbumArtist = track.m_LeadPerformer;
                        }
                        else
                        {
                            track.VirtualAlbumArtist = track.AlbumArtist;
                        }
                        if (string.IsNullOrEmpty(track.SortAlbumArtist))
                        {
                            // When both album artist values are empty, SortAlbumArtist takes that
                            // empty value while VirtualSortAlbumArtist still gets the performer
                            // through VirtualAlbumArtist.
                            track.SortAlbumArtist = track.AlbumArtist;
                            track.VirtualSortAlbumArtist = track.VirtualAlbumArtist;
                        }
                        else
                        {
                            track.VirtualSortAlbumArtist = track.SortAlbumArtist;
                        }
                    }
                    track.Comment = file.Tag.Comment;
                    // m_wTrackNumber is cleared; the tag's track number goes into m_dwTrackNumber
                    // below.
                    track.m_wTrackNumber = 0;
                    track.m_Composer= file.Tag.FirstComposer;
                    track.SortComposer = file.Tag.FirstComposerSort;
                    if (!string.IsNullOrEmpty(track.m_Composer))
                    {
                        if (string.IsNullOrEmpty(track.SortComposer))
                        {
                            track.SortComposer = track.m_Composer;
                        }
                    }  
                    // The time of the add, not a timestamp of the file.
                    track.m_dwModTime =  DateTime.Now;
                    track.m_szModName = file.Properties.Description;
                    track.m_dStopTime = file.Properties.Duration.TotalMilliseconds;
                    // Album and sort album are made to agree, with whichever is set filling the
                    // other; when both are empty only Podcast and iTunes U get the file name.
                    if ((!string.IsNullOrEmpty(track.m_szAlbum)) && (string.IsNullOrEmpty(track.SortAlbum)))
                    {
                        track.SortAlbum = track.m_szAlbum;
                    }
                    else if (string.IsNullOrEmpty(track.m_szAlbum) && (!string.IsNullOrEmpty(track.SortAlbum)))
                    {
                        track.m_szAlbum = track.SortAlbum;
                    }
                    else if (string.IsNullOrEmpty(track.m_szAlbum) && string.IsNullOrEmpty(track.SortAlbum))
                    {
                        if ((track.iPodFlag == MediaTypeFlag.ITunesU) || (track.iPodFlag == MediaTypeFlag.Podcast))
                        {
                            string tempStr = track.m_szFilename;
                            track.SortAlbum = tempStr;
                            track.m_szAlbum = tempStr;
                        }
                    }
                    // TagLib's unsigned values are cast to int; values absent from the tag come
                    // through as 0.
                    track.m_dwDiscCount = (int)file.Tag.DiscCount;
                    track.m_dwDiscNumber = (int)file.Tag.Disc;
                    track.m_szGenre = file.Tag.FirstGenre;
                    track.Grouping = file.Tag.Grouping;
                    track.m_dwTotalTracks = (int)file.Tag.TrackCount;
                    track.m_dwTrackNumber = (int)file.Tag.Track;
                    track.m_wYear = (int)file.Tag.Year;
                    // Rebuilt from TagLib's media types, so a file with both streams gets
                    // Video|Audio and one with neither gets None.
                    track.mediaIconFlags = MediaIconFlags.None;
                    if ((file.Properties.MediaTypes & TagLib.MediaTypes.Video) == TagLib.MediaTypes.Video)
                    {
                        track.mediaIconFlags |= MediaIconFlags.Video;
                    }
                    if ((file.Properties.MediaTypes & TagLib.MediaTypes.Audio) == TagLib.MediaTypes.Audio)
                    {
                        track.mediaIconFlags |= MediaIconFlags.Audio;
                    }
                    // The Apple tag is tried first for feed URL and dates, with ID3v2 as fallback;
                    // when neither exists these fields keep their values.
                    TagLib.Tag mtag = file.GetTag(TagTypes.Apple);
                    if (mtag == null)
                    {
                        mtag = file.GetTag(TagTypes.Id3v2);
                    }
                    if (mtag != null)
                    {
                        track.news_url = mtag.FeedUrl;
                        track.m_iVideoDataRate = mtag.ReleaseDate;
                        track.UpdateAvailableDate = mtag.PurchaseDate;
                    }
                }
                // Remote info overrides TagLib: flags restart at Audio and become exactly Video
                // when a first video stream exists, the value GetImage tests for.
                if (info != null)
                {
                    track.mediaIconFlags = MediaIconFlags.Audio;
                    if (info.Streams.Count > 0)
                    {
                        // info.Length is scaled by 1000 to match the milliseconds TagLib's
                        // Duration gives, e.g. 212.5 becomes 212500. Only the first movie stream
                        // and its first audio and video streams are read.
                        track.m_dStopTime = info.Length * 1000.0;
                        MovieStream stream = info.Streams[0];
                        if (stream != null)
                        {
                            if (stream.AudioStreams!= null)
                            {
                                if (stream.AudioStreams.Count > 0)
                                {
                                    AudioStream stream2 = stream.AudioStreams[0];
                                    if (stream2 != null)
                                    {
                                        track.m_dwSampleRate = stream2.SampleRate;
                                    }
                                }
                            }
                            if (stream.VideoStreams != null)
                            {
                                if (stream.VideoStreams.Count > 0)
                                {
                                    VideoStream stream3 = stream.VideoStreams[0];
                                    if (stream3 != null)
                                    {
                                        track.m_szVideoResolution= new Size(stream3.Width, stream3.Height);
                                        track.VideWidth = stream3.Width;
                                        track.VideoHeight = stream3.Height;
                                        track.mediaIconFlags = MediaIconFlags.Video;
                                    }
                                }
                            }
                        }
                    }
                }
                // Needs both the Video bit and the Movie flag, so HomeVideo with video gets false
                // here even though GetFileType maps it to MOVIE.
                if (((track.mediaIconFlags & MediaIconFlags.Video) == MediaIconFlags.Video) && (flag== MediaTypeFlag.Movie))
                {
                    track.IsMovie = true;
                }
                else
                {
                    track.IsMovie = false;
                }
                track.FileType = GetFileType(flag, track.mediaIconFlags);
            }
            catch (Exception e2)
            {
                LogHelperR.GetInstance().Inset(e2);
            }
        }

        /// <summary>
        /// Maps the requested media type and detected stream flags to a device file type. Podcast
        /// and iTunes U take the video variant only for flags exactly Video, else the audio one;
        /// Movie, HomeVideo and ExternalMedia ignore the flags. Audio needs the Audio bit,
        /// MusicVideo the Video bit and Audiobook exactly Audio; when that check fails, or for any
        /// other flag, ArgumentException is thrown, e.g. Audiobook with Video|Audio.
        /// </summary>
        private static iPodFileType GetFileType(MediaTypeFlag flag, MediaIconFlags mediaIconFlags)
        {
            switch (flag)
            {
                case MediaTypeFlag.Audio:
                    if ((mediaIconFlags & MediaIconFlags.Audio) == MediaIconFlags.Audio)
                    {
                        return iPodFileType.MUSIC_AUDIO;
                    }
                    break;

                case MediaTypeFlag.Podcast:
                    if (mediaIconFlags == MediaIconFlags.Video)
                    {
                        return iPodFileType.PODCAST_VIDEO;
                    }
                    return iPodFileType.PODCAST_AUDIO;

                case MediaTypeFlag.ITunesU:
                    if (mediaIconFlags == MediaIconFlags.Video)
                    {
                        return iPodFileType.ITUNESU_VIDEO;
                    }
                    return iPodFileType.ITUNESU_AUDIO;

                case MediaTypeFlag.Audiobook:
                    if (mediaIconFlags == MediaIconFlags.Audio)
                    {
                        return iPodFileType.AUDIOBOOK;
                    }
                    break;

                case MediaTypeFlag.Movie:
                case MediaTypeFlag.HomeVideo:
                    return iPodFileType.MOVIE;

                case MediaTypeFlag.MusicVideo:
                    if ((mediaIconFlags & MediaIconFlags.Video) == MediaIconFlags.Video)
                    {
                        return iPodFileType.MUSIC_VIDEO;
                    }
                    break;

                case MediaTypeFlag.ExternalMedia:
                    return iPodFileType.EXTERNAL_MEDIA;

                default:
                    throw new ArgumentException(string.Format("AV file is italic the wrong flag {0}", mediaIconFlags));
            }
            throw new ArgumentException(string.Concat(flag.ToString(), mediaIconFlags.ToString()));
        }

        /// <summary>
        /// Joins the non-empty entries with StringOFFile. {"A", "", "B"} gives "A" + StringOFFile +
        /// "B", and {"A", "B"} gives the same through the trailing-separator branch. A null or
        /// zero-length array returns null; an array of only empty entries returns an empty string.
        /// </summary>
        private static string ConvertArray(string[] array)
        {
            if ((array != null) && ((int)array.Length != 0))
            {
                string result = string.Empty;
                for (int i = 0; i < (int)array.Length; i++)
                {
                    if (!string.IsNullOrEmpty(array[i]))
                    {
                        // An entry followed by a non-empty one gets a trailing separator; the
                        // other branches avoid a leading or doubled separator.
                        if ((i + 1 < (int)array.Length) && (!string.IsNullOrEmpty(array[i + 1])))
                        {
                            result = string.Concat(result, array[i], StringInfoExtend.StringOFFile);
                        }
                        else if (string.IsNullOrEmpty(result))
                        {
                            result = string.Concat(result, array[i]);
                        }
                        else if (result.EndsWith(StringInfoExtend.StringOFFile))
                        {
                            result = string.Concat(result, array[i]);
                        }
                        else
                        {
                            result = string.Concat(result, StringInfoExtend.StringOFFile, array[i]);
                        }
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// True when the drive holding the system directory has strictly more free space than the
        /// total size of files directly in the device's thumbnail folder; subfolders are not
        /// counted. A missing folder counts as 0 bytes, so the result is then true unless free
        /// space is 0.
        /// </summary>
        public static bool VersionAssurance(iPodDataBase data)
        {
            long totalSpaceNeeded = 0L;

            string thumb = Path.Combine(data.iPodPath, StringInfoExtend.ThumbnailDIR);
            if (Directory.Exists(thumb))
            {
                string[] iPodFiles = Directory.GetFiles(thumb);
                if (iPodFiles != null)
                {
                    foreach (string fileName in iPodFiles)
                    {
                        FileInfo file = new FileInfo(fileName);
                        totalSpaceNeeded += file.Length;
                    }
                }
            }

            DriveInfo driveInfo = null;
            driveInfo = new DriveInfo(Directory.GetDirectoryRoot(Environment.SystemDirectory));
            if (driveInfo.AvailableFreeSpace > totalSpaceNeeded)
            {
                return true;
            }
            return false;
        }
    }
    #endregion
}
