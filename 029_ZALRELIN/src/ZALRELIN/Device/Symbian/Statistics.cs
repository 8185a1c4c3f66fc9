/*
 * Counts the phone's contacts, SMS and MMS through PIMContentSDK, and counts and sizes its photo,
 * music and video files by walking the file system. Load starts an AsyncTask running
 * OnLoadStatistics, which fills the PIM counts, zeroes the file statistics and then rescans from
 * the root. Each file is classified with the IsSupported checks of PhotoManager, MusicManager and
 * MovieManager. Results live in SymbianStatItem objects exposed through IDataStatistics; the
 * loading code here updates only contacts, sms, mms, photos, musics and movies.
 */
using System;
using ZALRELIN.Device;
using System.IO;
using System.Diagnostics;

namespace ZALRELIN.Device.Symbian
{
    internal class Statistics : IDataStatistics, IMobileReadSync
    {
        SymbianDevice device = null;
        FileManager fileManager = null;

        SyncState syncState = SyncState.Empty;
        int syncVersion = 0;

        SymbianStatItem contacts = null;
        SymbianStatItem sms = null;
        SymbianStatItem mms = null;
        SymbianStatItem photos = null;
        SymbianStatItem musics = null;
        SymbianStatItem movies = null;
        SymbianStatItem apps = null;
        SymbianStatItem calllog = null;
        SymbianStatItem events = null;
        SymbianStatItem medias = null;
        SymbianStatItem playlists = null;

        public SymbianStatItem books = null;

        internal Statistics(SymbianDevice device)
        {
            this.device = device;
            this.fileManager = (FileManager)device.FileManager;

            contacts = new SymbianStatItem();
            sms = new SymbianStatItem();
            mms = new SymbianStatItem();
            photos = new SymbianStatItem();
            movies = new SymbianStatItem();
            musics = new SymbianStatItem();
            apps = new SymbianStatItem();
            events = new SymbianStatItem();
            calllog = new SymbianStatItem();
            medias = new SymbianStatItem();
            playlists = new SymbianStatItem();
            books = new SymbianStatItem();
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The state is Loading before the task starts, so callers see it immediately.
            syncState = SyncState.Loading;
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnLoadStatistics), null, callback, userState);
            task.Start();
            return task;            
        }

        private bool OnLoadStatistics(AsyncTask task, object userState)
        {
            try
            {
                // The device PSN opens one PIMContentSDK per item type, and each is disposed by
                // its using block before the next one opens.
                string PSN = device.Connection.DeviceInfo.PSN;

                using (PIMContentSDK sdk = new PIMContentSDK(PSN, PIMContentSDK.PIM_TYPE.CONTACTS))
                {
                    contacts.Count = sdk.GetItemsCount();
                }

                int letterTotals = 0;
                using (PIMContentSDK sdk = new PIMContentSDK(PSN, PIMContentSDK.PIM_TYPE.SMS))
                {
                    letterTotals += sdk.GetItemsCount();
                }
                sms.Count = letterTotals;

                using (PIMContentSDK sdk = new PIMContentSDK(PSN, PIMContentSDK.PIM_TYPE.MMS))
                {
                    // This replaces the previous MMS count, so each reload reflects the current value.
                    mms.Count = sdk.GetItemsCount();
                }
                //调用系统CONAAPI，获取目录结构
                photos.Count = 0;
                // File statistics are reset before the rescan because IncCount and IncSize only
                // add. Without this, each reload would stack onto the previous totals.
                musics.Count = 0;
                movies.Count = 0;
                photos.IncSize(-photos.Size);
                musics.IncSize(-musics.Size);
                movies.IncSize(-movies.Size);

                // Load catches and traces its own exceptions, so a failed file-system walk still
                // ends in Loaded below. Exceptions from the PIM calls skip to the catch and set
                // LoadFailed.
                this.Load("\\\\");

                syncState = SyncState.Loaded;
                // syncVersion is raised only when the whole load succeeds.
                syncVersion++;
            }
            catch
            {
                syncState = SyncState.LoadFailed;
            }

            return syncState == SyncState.Loaded;
        }

        public void Load(string root)
        {
            // When OpenFileSystem yields IntPtr.Zero, nothing is scanned and the state is left as
            // it was.
            IntPtr hFileSystem = fileManager.OpenFileSystem();
            try
            {
                if (hFileSystem != IntPtr.Zero)
                {
                    LoadFilesRecursive(root, hFileSystem);
                    syncState = SyncState.Loaded;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                Trace.WriteLine(e.StackTrace);
            }
            finally
            {
                fileManager.CloseFileSystem(hFileSystem);
            }
        }

        internal void LoadFilesRecursive(string parentPath, IntPtr fsHanlde)
        {
            // Only files inside subfolders of parentPath are read; files directly in the starting
            // folder are not counted.
            IDeviceFileInfo[] folders = fileManager.GetDirectories(parentPath, fsHanlde);
            foreach (IDeviceFileInfo iFolder in folders)
            {
                IDeviceFileInfo[] files = fileManager.GetFiles(iFolder.Path, fsHanlde);
                foreach (IDeviceFileInfo iFile in files)
                {
                    // Only files with the Readonly attribute are counted. Each goes to the first
                    // category whose IsSupported accepts it: photo, then music, then video. Unlike
                    // the MovieManager scan, zero-length files are counted too.
                    if ((iFile.FileAttributes & FileAttribute.Readonly) == FileAttribute.Readonly)
                    {
                        if (PhotoManager.IsSupported(iFile.Name))
                        {
                            photos.IncCount();
                            photos.IncSize(iFile.Length);
                        }
                        else if (MusicManager.IsSupported(iFile.Name))
                        {
                            musics.IncCount();
                            musics.IncSize(iFile.Length);
                        }
                        else if (MovieManager.IsSupported(iFile.Name))
                        {
                            movies.IncCount();
                            movies.IncSize(iFile.Length);
                        }
                    }
                }
                LoadFilesRecursive(iFolder.Path, fsHanlde);
            }
        }

        #region IDataStatistics Members

        /// <summary>
        /// Apps, call log, events, medias, playlists and books are not filled by this class's
        /// loading code and keep the objects made in the constructor.
        /// </summary>
        public IStatItem AppInfo
        {
            get { return apps; }
        }

        public IStatItem Contacts
        {
            get { return contacts; }
        }

        public IStatItem Movies
        {
            get { return movies; }
        }

        public IStatItem Musics
        {
            get { return musics; }
        }

        public IStatItem Photos
        {
            get { return photos; }
        }

        public IStatItem Sms
        {
            get { return sms; }
        }

        public IStatItem MMS
        {
            get { return mms; }
        }

        public IStatItem Calllog
        {
            get { return calllog; }
        }

        public IStatItem Events
        {
            get { return events; }
        }

        public IStatItem Playlists
        {
            get { return playlists; }
        }

        public IStatItem Medias
        {
            get { return medias; }
        }

        public IStatItem Books
        {
            get { return books; }
        }
        #endregion

        #region IMobileReadSync Members

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.SyncLoad;
            }
        }

        #endregion
    }

    /// <summary>
    /// Count, byte size and dirty flag for one statistics category. Count can be set or
    /// incremented, while Size changes only through IncSize.
    /// </summary>
    class SymbianStatItem : IStatItem
    {
        private long size = 0;
        private int count = 0;
        bool isDirtied = false;

        public SymbianStatItem()
        {
        }

        /// <summary>
        /// Seeds a count and a size. The dirty flag starts false and is changed only through
        /// IsDirtied.
        /// </summary>
        public SymbianStatItem(int count, long size)
        {
            this.count = count;
            this.size = size;
            this.isDirtied = false;
        }

        public void IncCount()
        {
            count++;
        }

        /// <summary>
        /// There is no setter for Size; passing the negated current Size brings the byte total back to zero.
        /// </summary>
        public void IncSize(long size)
        {
            this.size += size;
        }
        #region IStatItem Members

        public int Count
        {
            get { return count; }
            set
            {
                count = value;
            }
        }

        public long Size
        {
            get { return size; }
        }

        public bool IsDirtied
        {
            get { return isDirtied; }
            set { isDirtied = value; }
        }

        #endregion
    }
}
