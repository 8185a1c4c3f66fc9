/*
 * Video manager for a backup device whose load step only reports a result. LoadCameraVideo returns
 * true in music mode and in every other case, and false only if an exception occurs. PhotoDB opens
 * the photo database for the device's version on first access and reuses that instance afterwards.
 */
using System;

using ZALRELIN.Utils;
using ZALRELIN.Device.Backup;

using ZALRELIN.Device.Base;

using ZALRELIN.Device.iTunesBackup.Photos;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class CameraVideoManager : VideoManager
    {
        private IPhotoDB photoDB = null;
        public CameraVideoManager(iTunesBackupDevice device)
            : base(device)
        {
        }

        public IPhotoDB PhotoDB
        {
            get
            {
                // Created on first access and then cached, so every later call returns the same
                // object.
                if (photoDB == null)
                {
                    photoDB = new PhotoDB( Device.Version, Device.BackupDiretoryInfo.PhotoDBFullPath);
                }
                return photoDB;
            }
        }

        /// <summary>
        /// 加载相机视频列表
        /// </summary>
        /// <returns>成功与否</returns>
        protected bool LoadCameraVideo()
        {
            try
            {
                //音乐模式，直接返回
                if (this.Device.IsMusicMode)
                {
                    return true;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 加载子类自身对象
        /// </summary>
        /// <param name="task">异步任务</param>
        /// <param name="userState">自定义状态</param>
        /// <returns>加载是否成功</returns>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Loading is delegated entirely to LoadCameraVideo.
            return LoadCameraVideo();
        }
    }
}
