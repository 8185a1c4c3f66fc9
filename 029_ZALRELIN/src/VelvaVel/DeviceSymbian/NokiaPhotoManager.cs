/*
 * Builds the photo album tree by walking the device file system. Z marks the module Refreshing and
 * wraps Scan in an ITK task. Scan, under a lock on this instance, clears the folder list, opens
 * the file system, walks it with NHB, always closes it and increments syncVersion. The walk gives
 * each directory a category from its path, puts the files of every DisplayPicture directory into
 * one shared folder, and adds files whose extension BEK.I matches a BackupSuffixes entry. VN
 * totals the photos across all folders.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using A.Amethyst;
using WUL.Localization;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaPhotoManager : LDI, KBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, TXH, IFormatSupport
    {
        /// <summary>
        /// BEK.I compares these entries with a file's lower-cased extension; GC returns the same
        /// array.
        /// </summary>
        private static string[] BackupSuffixes = new string[]
        {
            @"SystemData_000a0143.mbs",

            @"RestoreData_000a0143.pck3",
            @"RestoreData_000a0143_",
            @"RestoreData_000a0155.pck3",
            @"RestoreData_000a0155_",

            @"Active_Conf.dat",
            @"Standby_Conf.dat",

            @"Networks.pck3",
        };

        ZGK syncState;
        int syncVersion;
        NokiaPhotoFolderList folders;
        NokiaFileManager store;

        public NokiaPhotoManager(NokiaFileManager store)
        {
            this.store = store;
            folders = new NokiaPhotoFolderList(this);
            // The state reads Normal until the first scan changes it.
            syncState = ZGK.Normal;
        }

        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return this.Z(50, null, completed, state);
        }

        public IDeviceTask Z(int count, LBI options, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // The state stays Refreshing until Scan sets Success or Error. The bool from tsk.IB()
            // is discarded, and the task is returned either way.
            syncState = ZGK.Refreshing;
            ITK tsk = new ITK(new USK(Scan), null, completed, state);
            bool ignore = tsk.IB();

            return tsk;
        }

        bool Scan(ITK task, object state)
        {
            // The lock keeps two scans from clearing and refilling the folder list at once.
            lock (this)
            {
                string root = @"\";

                // Remove existing items
                folders.ListClear();

                // The handle is closed in the finally below, even when it is zero or the walk
                // throws.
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
                    store.CloseFileSystem(hdev);
                }

                // Incremented after every scan, whatever the outcome.
                syncVersion++;
            }

            // True only when the handle was non-zero and the walk raised no exception.
            return syncState == ZGK.Success;
        }

        /// <summary>
        /// Only entries whose EB flag is set are visited. Each one gets a folder, its matching
        /// files are added to that folder, and the method then recurses into its path.
        /// </summary>
        internal void NHB(string parent, IntPtr device)
        {
            ABI[] dirs = store.KK(parent, device);

            foreach (ABI dir in dirs)
            {
                if (dir.EB)
                {
                    string dirname = dir.Z;

                    QDI folder;
                    // The category decides the folder. All DisplayPicture directories share one
                    // folder, while every other directory, Ignore included, gets its own folder
                    // keyed by its path.
                    EYH cat = this.GetStoreCategory(dirname);
                    if (cat == EYH.DisplayPicture)
                    {
                        folder = folders.NHB();
                        if (folder == null)
                        {
                            string path = dirname;
                            // Keeps the first three non-empty segments. "E:\Images\Photos\2010"
                            // splits into four parts, so "E:\Images\Photos" is passed to NDK.I
                            // with a backslash argument. A path of three or fewer parts is used as
                            // it is.
                            string[] bits = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            if (bits.Length > 3)
                                path = NDK.I(@"\", string.Join(@"\", bits, 0, 3));

                            // The folder title is the last segment of the resulting path.
                            folder = folders.NHB(Path.GetFileName(path), path, cat);
                        }
                    }
                    else
                        folder = folders.NHB(dir, cat);

                    // Find within this directory
                    ABI[] files = store.JK(dirname, device);

                    foreach (ABI file in files)
                    {
                        // A file needs EB unset, bit 0 of BB set, a size above zero and an
                        // extension that NHB accepts.
                        if (!file.EB && ((int)file.BB & 1) == 1 && file.AB > 0 && NHB(file.I))
                        {
                            Trace.WriteLine(NDK.I(@"Symbian", file.Z));

                            // The cast holds because every folder in this list is created as a
                            // NokiaPhotoFolder.
                            IAlbumPhoto syfile = ((NokiaPhotoFolder)folder).HBB.NHB(file, store);
                            ((IDeviceItem)syfile).AU();
                        }
                    }

                    // Folders with at least one photo get AU, and empty ones get AAB. The shared
                    // DisplayPicture folder is marked again for each directory that maps to it.
                    if (((System.Collections.ICollection)folder.HBB).Count > 0)
                        ((IDeviceItem)folder).AU();
                    else
                        ((IDeviceItem)folder).AAB();
                
                    // Recurse through subdirectories
                    this.NHB(dir.Z, device);
                }
            }
        }

        /// <summary>
        /// The checks run in order. A trailing backslash gives Current before any name test, so
        /// "E:\Photos\" is Current, not DisplayPicture.
        /// </summary>
        private EYH GetStoreCategory(string path)
        {
            // Current directory on device
            if (path.EndsWith(@"\"))
                return EYH.Current;

            // The check ignores case, so "\My Camera" also matches.
            string test = @"\my camera";
            if (path.ToLower().Contains(test))
                return EYH.DisplayPicture;

            test = @"\photos";
            if (path.ToLower().Contains(test))
                return EYH.DisplayPicture;

            // Ignore everything else
            return EYH.Ignore;
        }

        internal static bool NHB(string fileName)
        {
            // For "RestoreData_000a0143.pck3", the suffix is "pck3".
            string suffix = Path.GetExtension(fileName).TrimStart('.').ToLower();
            return Array.Exists(NokiaPhotoManager.BackupSuffixes, delegate(string item) { return BEK.I(item, suffix); });
        }

        #region SyncDevice Members

        public RDI MW
        {
            get
            {
                return folders;
            }
        }

        /// <summary>
        /// Counted at call time by summing each folder's list; the total is not cached.
        /// </summary>
        public int VN
        {
            get
            {
                int sum = 0;
                foreach (NokiaPhotoFolder folder in folders)
                    sum += folder.HBB.Count;
                return sum;
            }
        }

        /// <summary>
        /// NokiaPhotoFolderList reads this store to build the default folder's path.
        /// </summary>
        public NokiaFileManager ZQ
        {
            get
            {
                return store;
            }
        }

        #endregion

        #region IBackupService Members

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
                return BackupSuffixes;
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

        public IFavoriteAlbumCollection TN
        {
            get { return null; }
        }

        public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IStorageService Members

        public IDeviceTask YB(OBI item, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }
    }
}
