/*
 * Static entry points for backups and music transfer. GetAllBackupDiretoryInfo scans the backup
 * folder under the user's Personal folder and returns each subfolder that has files and parses
 * successfully. GetMusicDevice keeps one shared backup device, loads its music manager until the
 * load completes, and wraps the device with the current playlists. The remaining members hold
 * process-wide selections: playlist ids and a music-to-flag map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    public static class BackupDiretoryManager
    {
        /// <summary>
        /// Shared by all callers. ResetPlaylist adds only positive ids that are not already
        /// present.
        /// </summary>
        static List<long> transferPlaylistIds = new List<long>();

        /// <summary>
        /// 返回所有可用的备份目录信息
        /// </summary>
        /// <returns></returns>
        public static IBackupFileInfo[] GetAllBackupDiretoryInfo()
        {
            List<IBackupFileInfo> list = new List<IBackupFileInfo>();
            String path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Library/Application Support/MobileSync/Backup");
            if (Directory.Exists(path))
            {
                String[] directorys = Directory.GetDirectories(path);
                foreach (String temp in directorys)
                {
                    // Subfolders with no files directly inside are skipped without being parsed.
                    if (Directory.GetFiles(temp).Length == 0)
                    {
                        continue;
                    }
                    BackupDiretoryInfo backupInfo = new BackupDiretoryInfo(temp);
                    // Folders whose parse fails are left out without any error reaching the
                    // caller.
                    if (backupInfo.ParseBackupInfo())
                    {
                        list.Add(backupInfo);
                    }
                }
            }
            return list.ToArray();
        }

        private static iTunesBackupDevice iTunesDevice = null;

        private static IAsyncTask getPlayListTask = null;

        public static List<PlayListInfo> PlayList
        {
            get
            {
                if (playList == null)
                {
                    playList = new List<PlayListInfo>();
                }
                return playList; 
            }
        }
        private static List<PlayListInfo> playList = null;

        public static MusicDevice GetMusicDevice()
        {
            // Created on the first call and reused by later calls.
            if (iTunesDevice == null)
            {
                BackupDiretoryInfo diretoryInfo = new BackupDiretoryInfo(@"x:\");
                iTunesDevice = new iTunesBackupDevice(diretoryInfo,true);
            }

            // A load already running is waited on. Any state other than loading or completed,
            // including a failed load, starts a new load and waits for it. Once a load has
            // completed, later calls do not reload.
            if (iTunesDevice.MusicManager.SyncState == SyncState.SyncLoading)
            {
                getPlayListTask.WaitDone();
            }
            else if (iTunesDevice.MusicManager.SyncState != SyncState.SyncLoadCompleted)
            {
                getPlayListTask = iTunesDevice.MusicManager.Load(null, null);
                getPlayListTask.WaitDone();
            }
            // Copies PlayList at this moment, so later changes to PlayList do not alter this
            // device's array.
            MusicDevice musicDevice = new MusicDevice(iTunesDevice, PlayList.ToArray());
            return musicDevice;
        }

        /// <summary>
        /// 添加或移除播放列表Id
        /// </summary>
        /// <param name="isAdd"></param>
        /// <param name="id"></param>
        public static void ResetPlaylist(bool isAdd, long id)
        {
            if (isAdd)
            {
                // Example: adding 5 twice keeps one 5, while adding 0 or -3 does nothing.
                if (!BackupDiretoryManager.transferPlaylistIds.Contains(id) && id > 0)
                    BackupDiretoryManager.transferPlaylistIds.Add(id);

            }
            else
            {
                // Removing a non-positive id is ignored, and removing an absent id does nothing.
                if (id > 0)
                    BackupDiretoryManager.transferPlaylistIds.Remove(id);
            }
        }

        /// <summary>
        /// 播放列表Ids
        /// </summary>
        public static List<long> TransferPlaylistIds
        {
            get
            {
                return transferPlaylistIds;
            }
        }

        private static Dictionary<MusicDetail, bool> transferMusics;

        public static Dictionary<MusicDetail, bool> TransferMusics
        {
            get
            {
                if (transferMusics == null)
                    transferMusics = new Dictionary<MusicDetail, bool>();
                return transferMusics;
            }
        }

        /// <summary>
        /// Replaces the shared map with the caller's instance. Passing null makes TransferMusics
        /// create a fresh empty map on its next access.
        /// </summary>
        public static void SetTransferMusics(Dictionary<MusicDetail, bool> dic)
        {
            transferMusics = dic;
        }
    }
}
