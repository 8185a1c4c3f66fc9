/*
 * Video side of an iTunes backup device: it loads movies from the iTunes library file named by the
 * device's backup directory info and exposes them as one folder. OnLoad clears the folder list,
 * parses the library and creates a single permanent folder titled ItunesMovie. It adds a Video for
 * each track whose file exists, whose extension is listed and whose media kind is not 1. The
 * outcome goes into syncState (OK or Error), and OnLoad returns true even when loading failed.
 * Capabilities, sync methods and encode parameters are fixed values or built from the device info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syromex.iTunes;
using System.IO;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    internal class VideoManager :ReadSync, IVideoManager
    {
        public VideoManager(iTunesBackupDevice device)
        {
            this.device = device;
            folderList = new VideoFolderList(this);
        }

        private iTunesBackupDevice device;
        private VideoFolderList folderList;

        /// <summary>
        /// Lower-case extensions without the dot, matched against each track's file extension in
        /// OnLoad and returned by SupportFileExtensions.
        /// </summary>
        internal static string[] supportFileExtensions = { "mp4", "3gp", "m4v", "mov", "m4p" };

        #region IVideoManager 成员

        public virtual IVideoFolderList Folders
        {
            get { return folderList; }
        }

        /// <summary>
        /// Counts videos across every folder, recomputed on each read.
        /// </summary>
        public virtual int VideoCount
        {
            get
            {
                int result = 0;
                foreach (VideoFolder folder in folderList)
                {
                    result += folder.Items.Count;
                }
                return result;
            }
        }
        #endregion

        #region IMobileProperty 成员
        public ZALRELIN.Device.iTunesBackupDevice.iTunesBackupDevice Device
        {
            get { return device; }
        }
        #endregion

        #region IMobileListSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadSave; }
        }

        #endregion

        #region IMobileReadSync 成员

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        #endregion

        #region IMobileWriteSync 成员

        /// <summary>
        /// Built anew on each read from the device's screen size, for Apple video.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get { return ZALRELIN.Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.Apple); }
        }

        #endregion

        #region IMobileClearAll 成员

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Delete | MediaCapacitability.Add | MediaCapacitability.Thumbnail | MediaCapacitability.Play; }
        }

        #endregion

        public  IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public  IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public  IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first means a missing library file leaves no folders; the method then
            // returns true without setting syncState.
            folderList.Clear();
            string itunesLibraryITLPath = device.BackupDiretoryInfo.ITunesMusicLibraryITLPath;
            if (!File.Exists(itunesLibraryITLPath))
            {
                return true;
            }

            Stream stream = null;
            try
            {
                // FileShare.None keeps other processes from opening the library file while it is
                // parsed. The stream is disposed and set to null right after parsing, so the
                // finally block only disposes it when parsing threw.
                stream = File.Open(itunesLibraryITLPath, FileMode.Open, FileAccess.Read, FileShare.None);
                stream.Position = 0;
                iTunesLibrary itl = iTunesLibrary.FromStream(stream);
                stream.Dispose();
                stream = null;

                // Add ignores the path and gives the folder the next id.
                VideoFolder videoFolder = (VideoFolder)folderList.Add(device.BackupDiretoryInfo.FilePath, MediaFolderCategory.Permanent);
                videoFolder.Title = "ItunesMovie";
                List<String> Ext = new List<String>(supportFileExtensions);
                if (itl.Tracks != null)
                {
                    if (itl.Tracks.Count > 0)
                    {
                        foreach (Track track in itl.Tracks)
                        {
                            // Tracks whose file is missing on disk are skipped.
                            if (!File.Exists(track.Path))
                            {
                                continue;
                            }
                            else
                            {
                                // Extension taken without dots and lower-cased, e.g. 'Clip.M4V'
                                // gives 'm4v', which matches the list.
                                String extStr = Path.GetExtension(track.Path).Replace(".", string.Empty).ToLower();
                                if (Ext.Contains(extStr))
                                {
                                    // Tracks with MediaKind 1 are left out even when their
                                    // extension matches.
                                    if (track.MediaKind != 1)
                                    {
                                        Video video = new Video(videoFolder, track);
                                        videoFolder.Items.Add(video);
                                    }
                                }
                            }
                        }
                    }
                }

                this.syncState = SyncState.OK;
            }
            catch
            {
                // Any failure, in parsing or in building a Video, sets the Error state; videos
                // added before the failure stay in the folder.
                this.syncState = SyncState.Error;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }



            return true;
        }

    }
}
