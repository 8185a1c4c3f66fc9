/*
 * Reports phone memory and memory-card space and finds the root folder of each storage. Load
 * starts an AsyncTask running GetStorageInfos, which opens a file-system handle and refreshes and
 * reads the byte counts for the DEV and MMC memory types. It then calls FindStoragesRoot, which
 * enumerates the root folders and stores a RootPath on whichever store's memory type matches the
 * folder's. StorageSpaceInfo holds the values for one storage and is filled through its internal
 * Load methods and RootPath setter. The external card entry is created here but not refreshed.
 */
using System;
using ZALRELIN.Device;
using System.Runtime.InteropServices;
using StorageMountState = MobileDevice.StorageMountState;

namespace ZALRELIN.Device.Symbian
{
    internal class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        SymbianDevice device = null;

        /// <summary>
        /// The three stores are created once in the constructor with their memory type names and a
        /// Mounted state. Loading updates them in place, so objects handed out by Memory, Card and
        /// ExternalCard stay current.
        /// </summary>
        StorageSpaceInfo sdCardStore = null;
        StorageSpaceInfo memoryStore = null;
        StorageSpaceInfo extCardStore = null;

        SyncState state = SyncState.Empty;
        int syncVersion = 0;

        public StorageSpaceInfos(SymbianDevice device)
        {
            this.device = device;
            syncVersion = 0;

            memoryStore = new StorageSpaceInfo(StoreMedium.Memory, "DEV", StorageMountState.Mounted);
            sdCardStore = new StorageSpaceInfo(StoreMedium.MemoryCard, "MMC", StorageMountState.Mounted);
            extCardStore = new StorageSpaceInfo(StoreMedium.MemoryCard, string.Empty, StorageMountState.Mounted);
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            state = SyncState.Loading;
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(GetStorageInfos), null, callback, userState);
            task.Start();
            return task;
        }

        private bool GetStorageInfos(AsyncTask task, object userState)
        {
            FileManager fileManager = (FileManager)device.FileManager;
            IntPtr hFileSystem = fileManager.OpenFileSystem();
            try
            {
                // Refreshes the device's memory values before the two reads below.
                int res = ThirdParty.Nokia.CONAFileSystem.CONARefreshDeviceMemoryValues(hFileSystem);
                long freeBytes;
                long totalBytes;
                long curBytes;

                // The out values arrive as free, total and used, and are reordered into Load's
                // total, available and used. A negative return leaves that store's previous
                // numbers in place.
                if (ThirdParty.Nokia.CONAFileSystem.CONAGetMemoryValues(hFileSystem, memoryStore.MemoryType, out freeBytes, out totalBytes, out curBytes) >= 0)
                    memoryStore.Load(totalBytes, freeBytes, curBytes, StorageMountState.Mounted);

                if (ThirdParty.Nokia.CONAFileSystem.CONAGetMemoryValues(hFileSystem, sdCardStore.MemoryType, out freeBytes, out totalBytes, out curBytes) >= 0)
                    sdCardStore.Load(totalBytes, freeBytes, curBytes, StorageMountState.Mounted);

                // Root paths are found only after both space reads. Any exception in this block
                // marks the load failed and leaves syncVersion unchanged.
                FindStoragesRoot(hFileSystem, "\\\\");
                syncVersion++;
                state = SyncState.Loaded;
            }
            catch
            {
                state = SyncState.LoadFailed;
            }
            finally
            {
                fileManager.CloseFileSystem(hFileSystem);
            }
            return state == SyncState.Loaded;
        }

        private void FindStoragesRoot(IntPtr fsHandle, string path)
        {
            int iFindFlags = 0;
            IntPtr hFind = IntPtr.Zero;

            iFindFlags = 128;
            
            //获取目录信息
            int res = ThirdParty.Nokia.CONAFileSystem.CONAFindBegin(fsHandle, iFindFlags, ref hFind, path);
            // A negative result means the search did not start, so no buffer is allocated and
            // CONAFindEnd is not called.
            if (res >= 0)
            {
                ThirdParty.Nokia.CONAPI_FOLDER_INFO pFolder;
                IntPtr ptrFolder = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(ThirdParty.Nokia.CONAPI_FOLDER_INFO2)));
                try
                {
                    // The loop runs until CONAFindNextFolder returns a negative code. Each pass
                    // unmarshals the next folder entry from the shared ptrFolder buffer.
                    while ((res = ThirdParty.Nokia.CONAFileSystem.CONAFindNextFolder(hFind, ptrFolder)) >= 0)
                    {
                        pFolder = (ThirdParty.Nokia.CONAPI_FOLDER_INFO)Marshal.PtrToStructure(ptrFolder, typeof(ThirdParty.Nokia.CONAPI_FOLDER_INFO));
                        
                        //返回目录基本信息和目录下文件个数
                        string folderwithname = path + (path == "\\\\" ? string.Empty : @"\" );
                        // At the root no separator is added: path \\ with name E: gives \\E:,
                        // while path \\E: with name Videos gives \\E:\Videos.
                        string strFolderPath = folderwithname + pFolder.pstrName;

                        int iFolderInfoFlags = 2;

                        ThirdParty.Nokia.CONAPI_FOLDER_CONTENT contents = new ThirdParty.Nokia.CONAPI_FOLDER_CONTENT();
                        contents.iSize = Marshal.SizeOf(typeof(ThirdParty.Nokia.CONAPI_FOLDER_CONTENT));

                        IntPtr ptrContents = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(ThirdParty.Nokia.CONAPI_FOLDER_CONTENT)));
                        Marshal.StructureToPtr(contents, ptrContents, false);
                    
                        // After this request, the entry's memory type is compared, ignoring case,
                        // with the memory store's type and then the card store's type. A match
                        // sets that store's RootPath to path plus name plus a backslash, such as
                        // \\E:\. The external card store is not compared.
                        res = ThirdParty.Nokia.CONAFileSystem.CONAGetFolderInfo(fsHandle, iFolderInfoFlags, null, strFolderPath, ptrContents, null);                        

                        //get the memory location
                        if (String.Equals(pFolder.pstrMemoryType, memoryStore.MemoryType, StringComparison.CurrentCultureIgnoreCase))
                            memoryStore.RootPath = path + pFolder.pstrName + @"\";
                        else if (String.Equals(pFolder.pstrMemoryType, sdCardStore.MemoryType, StringComparison.CurrentCultureIgnoreCase))
                            sdCardStore.RootPath = path + pFolder.pstrName + @"\";
                    
                        // The folder content is copied back and released only when
                        // CONAGetFolderInfo returned exactly 0.
                        if (res == 0)
                        {
                            contents = (ThirdParty.Nokia.CONAPI_FOLDER_CONTENT)Marshal.PtrToStructure(ptrContents, typeof(ThirdParty.Nokia.CONAPI_FOLDER_CONTENT));
                            ThirdParty.Nokia.CONAFileSystem.CONAFreeFolderContentStructure(ptrContents);
                        }
                        ThirdParty.Nokia.CONAFileSystem.CONAFreeFolderInfoStructure(ptrFolder);
                    }
                }
                finally
                {
                    // The find handle is closed in finally once the search has begun, even if a
                    // step inside the loop throws.
                    Marshal.FreeCoTaskMem(ptrFolder);

                    res = ThirdParty.Nokia.CONAFileSystem.CONAFindEnd(hFind);
                }
            }
        }

        #region IMobileReadSync Members

        public SyncState SyncState
        {
            get { return state; }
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

        #region IStorageSpaceInfos Members

        public IStorageSpaceInfo Memory
        {
            get { return memoryStore; }
        }

        public IStorageSpaceInfo Card
        {
            get { return sdCardStore; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return extCardStore; }
        }

        public event EventHandler MountedChanged
        {
            // Subscriptions are accepted and discarded, so MountedChanged is never raised.
            add { }
            remove { }
        }
        #endregion
    }

    /// <summary>
    /// Space numbers, memory type, root path, medium and mount state of one storage. Only code in
    /// this assembly can change them, through Load and the internal RootPath setter.
    /// </summary>
    internal class StorageSpaceInfo : IStorageSpaceInfo
    {
        long total = 0;
        long available = 0;
        long used = 0;
        string memoryType = string.Empty;
        string rootPath = string.Empty;
        StoreMedium storeMedium = StoreMedium.Memory;
        StorageMountState mountState = StorageMountState.Unmounted;

        public StorageSpaceInfo() { }

        internal StorageSpaceInfo(StoreMedium medium, string memoryType, StorageMountState mountState)
        {
            this.storeMedium = medium;
            this.memoryType = memoryType;
            this.mountState = mountState;
        }

        internal void Load(long total, long available, long used, StorageMountState mountState)
        {
            // Total and available are clamped at zero, so -1 becomes 0; used is stored as given.
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = used;
            this.mountState = mountState;
        }

        internal void Load(string rootPath)
        {
            this.rootPath = rootPath;
        }

        #region IStorageSpaceInfo Members

        public long Total
        {
            get { return total; }
        }

        public long Available
        {
            get { return available; }
        }

        public long Used
        {
            get { return used; }
        }

        public StoreMedium StoreMedium
        {
            get { return storeMedium; }
        }

        public string MemoryType
        {
            get { return memoryType; }
        }

        public string RootPath
        {
            get { return rootPath; }
            internal set { rootPath = value; }
        }

        public StorageMountState MountState
        {
            get { return mountState; }
        }

        public bool CanWrite
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
