/*
 * Loads the camera-roll videos of a backup into one smart folder. OnLoad calls LoadCameraVideo,
 * which reaches the photo database through the lazily created PhotoDB property. It walks only
 * camera-roll albums and keeps only video entries whose backup file exists on disk. Each kept
 * entry becomes a Video whose path points into the backup.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.IO;
    using ZALRELIN.Device.iTunesBackupDevice.SmartPhone;

    /// <summary>
    /// 相机视频管理器
    /// </summary>
    internal class CameraVideoManager : VideoManager
    {
        private IPhotoDB photoDB;

        public CameraVideoManager(iTunesBackupDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Built on first access from the backup's photo database path and the device version, then
        /// reused for later loads.
        /// </summary>
        public IPhotoDB PhotoDB
        {
            get
            {
                if (photoDB == null)
                {
                    photoDB = new PhotoDB5(this.Device.BackupDiretoryInfo.PhotoDBFullPath, this.Device.Version);
                }

                return photoDB;
            }
        }

        /// <summary>
        /// 加载相机视频
        /// </summary>
        /// <returns></returns>
        protected bool LoadCameraVideo()
        {
            try
            {
                // In music mode the method reports success without touching syncState or the
                // folders.
                if (this.Device.IsMusicMode)
                {
                    return true;
                }

                this.syncState = SyncState.Loading;
                this.Folders.Clear();

                // All videos go into a single smart folder rooted at the backup's file path.
                VideoFolder folder = (VideoFolder)this.Folders.Add(this.Device.BackupDiretoryInfo.FilePath, MediaFolderCategory.Smart);

                // Reading the property here creates photoDB if needed, which the direct field use
                // inside the loop relies on.
                IAlbumInfo[] infos = this.PhotoDB.GetAlbums();
                foreach (IAlbumInfo info in infos)
                {
                    // 相机胶卷的视频
                    if (info.Kind != AlbumKind.CameraRoll)
                    {
                        continue;
                    }

                    IAlbumInfo cameraInfo = info;
                    IPhotoInfo[] pInfos = this.photoDB.GetPhotos(cameraInfo.Id);
                    foreach (IPhotoInfo pInfo in pInfos)
                    {
                        if (pInfo.Type != PhotoType.Video)
                        {
                            continue;
                        }

                        // 得到视频文件地址
                        string path = this.Device.BackupDiretoryInfo.GetPhotoPath(pInfo.Path);
                        // Entries with no mapped path, or whose file is not in the backup, are
                        // skipped rather than added.
                        if (path == null || !File.Exists(path))
                        {
                            continue;
                        }

                        Video video = new Video(pInfo);
                        video.Path = path;
                        folder.Items.Add(video);
                    }
                }

                this.syncState = SyncState.Success;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);

                // 文件读取失败
                return false;
            }
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return this.LoadCameraVideo();
        }
    }
}
