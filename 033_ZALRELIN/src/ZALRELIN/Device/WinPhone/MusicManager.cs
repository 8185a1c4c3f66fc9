/*
 * Builds the phone's music view from the MTP device's cached object list and tracks its sync state
 * and version. Load runs OnLoadWork on a started AsyncTask. The work clears the track list and
 * playlists, adds each cached MTP file object with a supported extension, then loads playlists and
 * waits for them before setting the final state. PrepareSave triggers a load only when the data is
 * not yet synced, and the manager-level Save methods return null.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.IO;

    using ZALRELIN.Device.MTP;

    internal partial class MusicManager : IMusicManager
    {
        private WinPhoneBackupDevice device;

        /// <summary>
        /// Extensions are listed without the dot and checked case-insensitively by isMusic.
        /// SupportFileExtensions returns this same array.
        /// </summary>
        private readonly string[] supportExtensionList = { "aac", "m4a", "mp3", "wma", "m4r", "m4b" };
        private MusicList musicList;
        private Playlists playlists;
        private readonly object syncRoot = new object();
        private int syncVersion = 0;
        protected SyncState syncState;

        public MusicManager(WinPhoneBackupDevice device)
        {
            this.device = device;
            musicList = new MusicList(this);
            playlists = new Playlists(this);
        }

        /// <summary>
        /// 是否为音乐，根据后缀判断
        /// </summary>
        private bool isMusic(string filename){
            
            // Prepends the dot and compares ignoring case: "Song.MP3" gives ".MP3", which matches
            // "mp3". A name with no extension gives an empty string and never matches.
            bool flag = false;
            string ext = Path.GetExtension(filename);
            foreach (var oneExt in supportExtensionList) {
                if (string.Compare(ext,"."+oneExt,true) == 0) {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        public WinPhoneBackupDevice Device { get { return device; } }

        #region IMediaManager members

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Reading or writing needs loaded data. When the manager is already Synced, a
        /// DummyAsyncTask made with true is returned; otherwise a fresh Load starts. Clear goes to
        /// ClearAll, which returns null, and any other purpose throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose) {
                case PurposeOfPrepareSave.ReadAndModify:
                case PurposeOfPrepareSave.Write:
                    if (this.SyncState == SyncState.Synced) {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    return this.Load(completed, userState);
                case PurposeOfPrepareSave.Clear:
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion
       

        #region IMedia members

        public IPlaylists Playlists
        {
            get { return this.playlists; }
        }

        public IAudioList Musics
        {
            get { return this.musicList; }
        }

        public IAudioCategoryList Artists
        {
            get { return null; }
        }

        public IAudioCategoryList Albums
        {
            get { return null; }
        }

        public IAudioCategoryList Genres
        {
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            get { return this.supportExtensionList; }
        }
        #endregion

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.All; }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                // A new encode parameter set for the WinPhone8 platform is built on each read.
                return Conversion.EPEncodeParams.BuildAudioEncodeParams(MobilePlatformID.WinPhone8);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.WithTags | MediaCapacitability.WithThumb | MediaCapacitability.WithCategory; }
        }

        /// <summary>
        /// 解析流程：
        /// 所有设备上存储music的目录
        /// 列出音乐列表
        /// </summary>
        protected bool OnLoadWork(AsyncTask task, object userState)
        {
            bool flag = false;
            // The lock keeps concurrent loads from interleaving their clearing and refilling of
            // the two lists.
            lock (this.syncRoot)
            {
                this.musicList.ListClear();
                this.playlists.Clear();
                this.syncState = SyncState.Syncing;

                // With no storages the scan is skipped, flag stays false, and the state ends as
                // InitEmpty rather than Synced.
                if (device.MTPDevice.StorageMtpObjects != null && device.MTPDevice.StorageMtpObjects.Count > 0)
                {
                    Trace.WriteLine(string.Format("WinPhoneBackupDevice.MusicManager begin OnLoadWork"));
                    flag = true;
                    List<MtpObject> cacheItems = device.MTPDevice.GetCacheItems();
                    foreach (var item in cacheItems)
                    {
                        if (isMusic(item.Name))
                        {
                            // A cached object with a supported name that is not an MtpFileObject
                            // is skipped by this cast.
                            MtpFileObject fileObject = item as MtpFileObject;
                            if(fileObject!=null)
                                musicList.Add(fileObject);
                        }
                    }
                    this.musicList.AcceptChanges(); 
                    //playlists中有对musicList的修改，为了保持本次Load是原子操作，并
                    //保证进入Loaded状态前都发生存在变化的数据发生，等待多个异步操作正确完成后在变化Loaded状态。
                    {
                        // No callback is passed; WaitDone blocks this work, still inside the lock,
                        // until the playlists finish loading.
                        IAsyncTask task1 = this.playlists.Load(null, null);
                        task1.WaitDone();
                        task1 = null;
                        Trace.WriteLine(string.Format("WinPhoneBackupDevice.MusicManager OnLoadWork over.."));
                    }
                }

                if (flag)
                {
                    this.syncState = SyncState.Synced;
                }
                else
                {
                    this.syncState = SyncState.InitEmpty;
                }

                // Incremented on every load, empty or not, so callers can compare versions to
                // notice any reload.
                this.syncVersion++;
            }

            return flag;
        }

        #region IMobileSync members

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Each call starts a new task without checking for a load already running; the lock in
            // OnLoadWork makes such loads run one after another.
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, callback, userState);
            task.Start();
            return task;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Mix; }
        }

        /// <summary>
        /// Tracks and playlists are saved one by one, so, as for photos, there is no list to save.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }
        #endregion
    }
}
