/*
 * Scans a Symbian device's file system for audio files and keeps the results in a single
 * MusicList. Load marks the manager as synchronizing and starts an AsyncTask that runs LoadMusics.
 * LoadMusics clears the list, opens a file-system handle from FileManager, walks the folder tree
 * through LoadFilesRecursive and closes the handle. SyncState and SyncVersion expose the outcome
 * of the latest scan, and the manager offers only pulling from the device.
 */
using System;

using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class MusicManager : IMusicManager
    {
        /// <summary>
        /// Lowercase extensions without the dot; the same array is returned by
        /// SupportFileExtensions and consulted by IsSupported.
        /// </summary>
        static string[] supportFileExtensions = new string[] { "mp3", "m4a", "m4b", "m4r", "aac", 
            "wav", "aif", "aiff", "ape", "flac", "amr", "wma", "au", "mka", "mp2", "ogg", "ra", "ram", "ac3" };
        private FileManager fileManager;
        private SyncState syncState;
        /// <summary>
        /// Incremented after every scan attempt, successful or not, so a caller can tell that a new
        /// scan finished.
        /// </summary>
        private int syncVersion;
        private MusicList musicList = new MusicList();
        
        public MusicManager(IFileManager fileManager)
        {
            // The as cast leaves the field null when the given IFileManager is not the Symbian
            // FileManager.
            this.fileManager = fileManager as FileManager;
        }

        #region IDataSync<IMusicFolder> 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            // The state is set to Synchronizing before the task starts, so a caller checking
            // SyncState right after Load sees the scan as running.
            this.syncState = SyncState.Synchronizing;
            
            AsyncTask work = new AsyncTask(new AsyncTaskWorkCallback(LoadMusics), null, completed, userState);
            work.Start();
            return work;
        }
        
        /// <summary>
        /// Work callback for the AsyncTask; it returns true only when the whole walk finished and
        /// the state became Synchronized.
        /// </summary>
        private bool LoadMusics(AsyncTask task, object userState)
        {
            // Locking the manager keeps two overlapping loads from clearing and refilling the same
            // list at once.
            lock (this)
            {
                string deviceFolder = @"\\";

                // The previous scan's items are dropped first, so the list reflects just the
                // current scan.
                this.musicList.ListClear();

                IntPtr hFileSystem = this.fileManager.OpenFileSystem();
                try
                {
                    // A zero handle means the file system could not be opened; the scan is
                    // recorded as failed without walking.
                    if (hFileSystem != IntPtr.Zero)
                    {
                        LoadFilesRecursive(deviceFolder, hFileSystem);
                        this.syncState = SyncState.Synchronized;
                    }
                    else
                    {
                        this.syncState = SyncState.Failed;
                    }
                }
                catch (Exception e)
                {
                    // An exception during the walk is traced and turns the result into Failed;
                    // items added before the failure stay in the list.
                    this.syncState = SyncState.Failed;
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                }
                finally
                {
                    // The handle is closed in every outcome, including when it is zero.
                    this.fileManager.CloseFileSystem(hFileSystem);
                }
                this.syncVersion++;
            }
            return this.syncState == SyncState.Synchronized;
        }

        /// <summary>
        /// Depth-first walk: for each subdirectory of parentPath it lists that directory's files
        /// and then recurses into it. Files are listed only for subdirectories, so files lying
        /// directly in the starting folder are not examined.
        /// </summary>
        internal void LoadFilesRecursive(string parentPath, IntPtr fsHanlde)
        {
            IDeviceFileInfo[] dirs = this.fileManager.GetDirectories(parentPath, fsHanlde);
            foreach (IDeviceFileInfo subDir in dirs)
            {
                IDeviceFileInfo[] subFiles = this.fileManager.GetFiles(subDir.Path, fsHanlde);
                foreach (IDeviceFileInfo file in subFiles)
                {
                    // Only non-empty entries with the read bit set (FileInfo's Readonly) and a
                    // supported extension are kept, so a zero-length or unreadable file is skipped
                    // even if its extension matches.
                    if (!file.IsFolder && (file.FileAttributes & FileAttribute.Readonly) == FileAttribute.Readonly && file.Length > 0 
                        && IsSupported(file.Name))
                    {

                        System.Diagnostics.Trace.WriteLine("Symbian Music:" + file.Path);
                        IAudio item = this.musicList.AddMusic(file, this.fileManager);
                        item.AcceptChanges();
                    }
                }

                // recursive sub folders
                LoadFilesRecursive(subDir.Path, fsHanlde);
            }
        }

        /// <summary>
        /// Extension matching is delegated to PathUtils.IsSupportFile with the audio extension
        /// list.
        /// </summary>
        internal static bool IsSupported(string fileName)
        {
            return System.IO.PathUtils.IsSupportFile(supportFileExtensions, fileName);
        }

        public IAudioList Musics
        {
            get 
            {
                return this.musicList;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Pull;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Music;
            }
        }

        public string[] SupportFileExtensions
        {
            get 
            {
                return supportFileExtensions;
            }
        }

        public IEncodeParams EncodeParams
        {
            get 
            {
                return null;
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.IsSupportBatchAddNotification | MediaCapacitability.IsSupportAddNotification;
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion


        public IPlaylists Playlists
        {
            get { return null; }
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





        public string ExecuteAdbCmd(string cmd, int msec, bool waitResult)
        {
            throw new NotSupportedException();
        }
    } // MusicManager



}
