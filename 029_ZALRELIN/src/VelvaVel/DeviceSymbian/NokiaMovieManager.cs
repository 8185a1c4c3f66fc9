/*
 * Builds the list of video items by walking the device's file system. Z marks the module
 * Refreshing and wraps Scan in an ITK task. Scan, under a lock on this instance, clears the list,
 * opens the file system through the NokiaFileManager, walks it from the root with NHB, closes it
 * and increments syncVersion. File names are tested against the fixed BackupFiles list, which GC
 * also exposes. Backup, clear and storage members return null or throw NotSupportedException.
 */
using System;
using System.Diagnostics;

using A.Amethyst;
using WUL.Localization;

namespace VelvaVel.DeviceSymbian
{
	internal class NokiaMovieManager : IMediaModule, KBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport
    {
		NokiaFileManager store;
		ZGK syncState;
		int syncVersion;
        NokiaMovieList items = new NokiaMovieList();

        /// <summary>
        /// The static NHB passes these names to ZOK.I together with a file's name, and GC returns
        /// the same array.
        /// </summary>
        private static string[] BackupFiles = new string[]
        {
            @"InitScr.Pck",
            @"EposApplicationSwitch.exe",
            @"theme3.cfg",
            @"ClReq.dat",
            @"AppStart.txt",
            @"PowerOn.exe",
            @"IdleApp.exe",
            @"ClDat.bin",
            @"loader.tif",
            @"Cltl.bin",
            @"Cl.bin",
            @"theme.cfg",
            @"install.pck",
            @"install.cfg",
            @"theme2.cfg",
            @"InitColorScr.Pck",
            @"idleApp.dat",
            @"SWITCH.DAT",
            @"VersionInfo.xml",
        };

        public NokiaMovieManager(RAI connection)
        {
            // The file manager used for every scan is obtained once, from the connection through
            // OFK.I.
            this.store = OFK.I(connection);
        }

        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // This overload uses a count of 50 and no options.
            return this.Z(50, null, completed, state);
        }

        public IDeviceTask Z(int count, LBI options, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // The state stays Refreshing until Scan sets Success or Error. The bool from tsk.IB()
            // is not used, and the task is returned either way.
            syncState = ZGK.Refreshing;
            ITK tsk = new ITK(new USK(Scan), null, completed, state);
            bool ignore = tsk.IB();

            return tsk;
        }

        bool Scan(ITK task, object state)
        {
            // The lock keeps two scans on this manager from clearing and refilling items at the
            // same time.
            lock (this)
            {
                // The main store is declared to be at the root of the device
                // Recursively work through all directories
                string root = @"\";

                // Remove existing items
                items.ListClear();

                // Connect to the device
                IntPtr hdev = store.OpenFileSystem();
                try
                {
                    if (hdev != IntPtr.Zero)
                    {
                        this.NHB(root, hdev);
                        syncState = ZGK.Success;
                    }
                    else
                    {
                        syncState = ZGK.Error;
                    }
                }
                catch (Exception x)
                {
                    syncState = ZGK.Error;
                    Trace.WriteLine(x.Message);
                    Trace.WriteLine(x.StackTrace);
                }
                finally
                {
                    // Closing runs in the finally, even when hdev is zero or the walk threw.
                    bool closed = store.CloseFileSystem(hdev);
                }

                // syncVersion rises after every scan, failed ones included.
                syncVersion++;
            }

            // True only when the handle was non-zero and the walk finished without an exception.
            return syncState == ZGK.Success;
        }

        /// <summary>
        /// A recursive walk. KK lists the entries under path; for each one, JK lists its files and
        /// the method then recurses into that entry's path. Every entry from KK is treated as a
        /// directory here.
        /// </summary>
        internal void NHB(string path, IntPtr device)
        {
            ABI[] dirs = store.KK(path, device);

            foreach (ABI dir in dirs)
            {
                // Find and prepare the files in the current directory
                ABI[] files = store.JK(dir.Z, device);
                foreach (ABI file in files)
                {
                    // Skip directories
                    if (file.EB)
                        continue;

                    // A file is added only when bit 0 of BB is set, its size AB is above zero and
                    // NHB accepts its name. For example, a BB of 0x21 passes the bit test, while
                    // 0x20 does not.
                    if (((int)file.BB & 1) == 1 && file.AB > 0 && NHB(file.I))
                    {
                        Trace.WriteLine(NDK.I(@"Symbian", file.Z));

                        // Each accepted file becomes a NokiaMovie appended to items, and the new
                        // item is then marked with AU.
                        IDI syid = items.NHB(file, store);
                        ((IDeviceItem)syid).AU();
                    }
                }

                // Recurse through subdirectories
                this.NHB(dir.Z, device);
            }
        }

        /// <summary>
        /// The result comes from ZOK.I given BackupFiles and the name; the walk uses it as the last
        /// file filter.
        /// </summary>
        internal static bool NHB(string fileName)
        {
            return ZOK.I(NokiaMovieManager.BackupFiles, fileName);
        }

        #region SyncDevice Members

        public HDI JN
        {
            get
            {
                // Returns the live list, which each Scan clears and refills.
                return items;
            }
        }

        #endregion

        #region IBackupService Members

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            return null;
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return null;
        }

        public DHK BB
        {
            get
            {
                return DHK.JustData;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        #endregion

        #region VVK Members

        public AHK CB
        {
            get
            {
                return AHK.OneWay;
            }
        }

        #endregion

        #region IRestoreService Members

        public string[] GC
        {
            get
            {
                return BackupFiles;
            }
        }

        public IEncodeParameters HC
        {
            get
            {
                return null;
            }
        }

        public WXH IC
        {
            get
            {
                return WXH.CustomData;
            }
        }

        #endregion

        #region IClearService Members

        public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return null;
        }

        #endregion

        #region IStorageService Members

        public IDeviceTask YB(OBI item, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        public KCI SK
        {
            get { return null; }
        }

        public JDI TK
        {
            get { return null; }
        }

        #endregion

        public JDI UK
        {
            get { return null; }
        }

        public JDI VK
        {
            get { return null; }
        }

        public string NHB(string path, int index, bool flag)
        {
            throw new NotSupportedException();
        }
    }
}
