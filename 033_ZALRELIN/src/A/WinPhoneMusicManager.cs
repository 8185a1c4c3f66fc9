/*
 * Root of the music module, owning the album list. The load task NHB runs under a lock. It clears
 * the albums, creates a default Music album on the first storage, then scans the device files.
 * Each file with a listed audio extension goes into an album keyed by file.NHB.I. The load sets
 * SyncState to OD or HD and increments SyncVersion. YB dispatches load requests by type, and
 * several interface members return null or throw.
 */
namespace A
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using ZALRELIN.Device;

    #endregion

    #region Class WinPhoneMusicManager

    internal class WinPhoneMusicManager : ADI, NBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IFormatSupport
    {
        private WinPhoneDevice device;
        private WinPhoneMusicAlbumList albums;
        /// <summary>
        /// Extensions without dots; GC hands out this array itself, so changes made by callers
        /// affect IsAudioFile.
        /// </summary>
        private string[] extensions;
        private int syncVersion;
        /// <summary>
        /// Load state: ND while loading, then OD on success or HD on failure; YB skips reloading
        /// when it is OD.
        /// </summary>
        protected ZGK fc;

        /// <summary>
        /// Serializes NHB so concurrent loads do not clear and refill the album list at the same
        /// time.
        /// </summary>
        private object syncRoot;

        #region Constructors

        public WinPhoneMusicManager(WinPhoneDevice device)
        {
            extensions = new string[] { "mp3", "aac", "wav", "mp2", "amr", "wma" };
            syncRoot = new object();

            this.device = device;
            albums = new WinPhoneMusicAlbumList(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Case-insensitive match of the extension including its dot: "A.MP3" gives ".MP3" and
        /// matches "mp3". A path with no extension gives "" and matches nothing.
        /// </summary>
        private bool IsAudioFile(string path)
        {
            bool result = false;

            string extension = Path.GetExtension(path);

            foreach (string candidate in extensions)
            {
                if (string.Compare(extension, "." + candidate, true) == 0)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        #endregion

        #region Implemented Interfaces

        #region IGroupList

        public virtual EDI MW
        {
            get { return albums; }
        }

        #endregion

        #region IData

        /// <summary>
        /// Sums the item counts of every album and traces the total on each read.
        /// </summary>
        public virtual int NM
        {
            get
            {
                int count = 0;

                foreach (WinPhoneMusicAlbum album in albums)
                {
                    count += album.HBB.Count;
                }

                Trace.WriteLine(string.Format("All Albums Count = {0}", count));

                return count;
            }
        }
        #endregion

        public WinPhoneDevice PS
        {
            get { return device; }
        }

        public IDeviceTask XB(SyncCompletedHandler completed, object state)
        {
            return null;
        }

        /// <summary>
        /// FD and GD load, but return a TTK built with true instead of reloading when the state is
        /// already OD. HD goes to XB, which returns null, and any other type throws.
        /// </summary>
        public IDeviceTask YB(OBI type, SyncCompletedHandler completed, object state)
        {
            switch (type)
            {
                case OBI.FD:
                case OBI.GD:
                    if (SyncState == ZGK.OD)
                    {
                        return new TTK(true, completed, state);
                    }
                    return Z(completed, state);

                case OBI.HD:
                    return XB(completed, state);
                default:
                    throw new ArgumentOutOfRangeException("AE");
            }
        }


        public IDeviceTask ZB(OBI type, SyncCompletedHandler completed, object state)
        {
            return null;
        }

        public IDeviceTask AB(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
        {
            throw new NotImplementedException();
        }

        public DHK BB
        {
            get { return DHK.AD; }
        }

        public IDeviceTask AB(SyncCompletedHandler completed, object state)
        {
            throw new NotImplementedException();
        }

        public string[] GC
        {
            get { return extensions; }
        }

        public ZGK SyncState
        {
            get { return fc; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public AHK CB
        {
            get { return AHK.AD; }
        }

        public IEncodeParameters HC
        {
            get { return RQI.AB(device.SC.ScreenSize, MediaType.Audio, TUD.ID); }
        }

        public WXH IC
        {
            get { return WXH.HE; }
        }
        #endregion

        protected bool NHB(ITK task, object state)
        {
            bool result = false;

            lock (syncRoot)
            {
                // Starts from an empty list, so each load rebuilds every album and item.
                albums.ListClear();
                fc = ZGK.ND;

                // With no storage list, or an empty one, result stays false and the state ends as
                // HD.
                if (device.VC.I != null)
                {
                    if (device.VC.I.Count > 0)
                    {
                        BZD storage;
                        WinPhoneMusicAlbum musicAlbum;

                        storage = PS.VC.I[0];

                        // The default album sits at the first storage's I + "Music" with category
                        // EYH.AE. Audio files whose NHB.I equals that path, ignoring case, join it
                        // through OD.
                        musicAlbum = albums.NHB(storage.I + "Music", EYH.AE) as WinPhoneMusicAlbum;
                        musicAlbum.AU();

                        Trace.WriteLine(string.Format("First Group's Album Count = {0}", 0));

                        result = true;

                        List<BZD> files = device.VC.I();

                        foreach (BZD file in files)
                        {
                            if (IsAudioFile(file.BB))
                            {
                                // Albums are keyed by file.NHB.I; the first file seen for a key
                                // creates its album with the default EYH.
                                WinPhoneMusicAlbum album = albums.OD(file.NHB.I) as WinPhoneMusicAlbum;
                                if (album == null)
                                {
                                    EYH category = default(EYH);
                                    album = albums.NHB(file.NHB.I, category) as WinPhoneMusicAlbum;
                                }

                                // When TPL.I gives no item the file is skipped, but the album
                                // still accepts its changes.
                                AZD item = TPL.I(file);
                                if (item != null)
                                {
                                    album.HBB.I(item);
                                }

                                album.HBB.AcceptChanges();
                                album.AU();
                            }
                        }

                        Trace.WriteLine(string.Format("Second Group's Album Count = {0}", 0));
                    }
                }

                if (result)
                {
                    fc = ZGK.OD;
                }
                else
                {
                    fc = ZGK.HD;
                }

                // Incremented on every load, whether it succeeded or failed.
                syncVersion++;
            }

            return result;
        }


        /// <summary>
        /// Wraps NHB in an ITK and starts it with IB before returning it.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler completed, object state)
        {
            ITK task = new ITK(NHB, null, completed, state);

            bool started = task.IB(); // Run synchrously

            return task;
        }
    }

    #endregion

}
