/*
 * Connects one device's media to the generic module interfaces. It owns the track list, the
 * playlists and three name groups (artists, albums, genres). Two queued commands rebuild them: OQG
 * (refresh) reloads records from the device, and PQG (restore) clears everything and reapplies
 * device records. syncState guards the order of work: YB skips refreshing when already Ready, and
 * XB adds a refresh before a restore unless Ready. syncVersion goes up after each completed
 * refresh, so consumers can spot a reload.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace IOSDevice
{
    internal class QQG : BPG, IMediaModule , 
        NBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport
    {
        #region Fields
        /// <summary>
        /// Returned as is by GC.
        /// </summary>
        internal static string[] I = new string[] { MRG.I(3391), MRG.I(81291), MRG.I(81326), MRG.I(81319), MRG.I(81298), MRG.I(81305), MRG.I(81312) };
        RQG tracks;
        iPodPlaylists playlists;
        /// <summary>
        /// Set to Refreshing or Restoring while a command runs. It becomes Ready after success,
        /// Idle when a refresh stops early, and Failed on errors.
        /// </summary>
        ZGK syncState;
        int syncVersion;
        WQG artists = new WQG();
        WQG albums = new WQG();
        WQG genres = new WQG();
        DHK mediumState = DHK.Connected | DHK.Readable | DHK.Writable;
        internal PMG tb = PMG.AB;
        /// <summary>
        /// Replaced by the device's GC value in XC once a refresh or restore completes.
        /// </summary>
        AHK support = AHK.Tracks | AHK.Playlists;
        #endregion
        #region Contructors

        public QQG(DMG device)
            : base(device, (MediaType)1)
        {
            tracks = new RQG(this);
            playlists = new iPodPlaylists(this);
        }


        #endregion

        /// <summary>
        /// When disposing, also disposes the underlying device object, if there is one.
        /// </summary>
        protected override void RS(bool disposing)
        {
            base.RS(disposing);
            if (disposing)
            {
                if (((APG)this).NHB != null) ((APG)this).NHB.Dispose();
            }
        }

        #region IMediumItemManager Members
        public IDeviceTask Z(SyncCompletedHandler syncCompletedHandler, object userState)
        {
            syncState = ZGK.Refreshing;

            OQG refresh = NewRefresh(syncCompletedHandler, userState);
            bool queued = ((APG)this).NHB.I((GGK)refresh);
            refresh.IB();
            return refresh;
        }
        private OQG NewRefresh(SyncCompletedHandler syncCompletedHandler, object userState)
        {
            return new OQG(this, syncCompletedHandler, userState);
        }
        public IDeviceTask AB(SyncCompletedHandler syncCompletedHandler, object userState)
        {
            return AB(syncCompletedHandler, null, userState);
        }

        /// <summary>
        /// Wraps all pending track changes in one aggregate and queues it on the device.
        /// </summary>
        public IDeviceTask AB(SyncCompletedHandler syncCompletedHandler, SyncItemCompletedHandler syncItemCompletedHandler, object userState)
        {
            ITK command = CreateSync(syncCompletedHandler, syncItemCompletedHandler, userState);
            ((APG)this).NHB.AB(command);
            return command;
        }
        /// <summary>
        /// Adds one child per changed track, each built by the track's AF so pending artwork
        /// commands are reused. With no changes, the aggregate has no children.
        /// </summary>
        private ITK CreateSync(SyncCompletedHandler syncCompleted, SyncItemCompletedHandler siCompleted, object userState)
        {
            RUK aggregate = new RUK(syncCompleted, userState);
            VQG item;
            VQG[] changes = tracks.GetChanges();
            for (int i = 0; i < changes.Length; i++)
            {
                item = changes[i];
                aggregate.VF((IDeviceTask)item.AF(siCompleted, userState));
            }
            return aggregate;
        }

        /// <summary>
        /// When Ready, only a restore is queued. Otherwise a refresh and then a restore are chained
        /// in one aggregate; the children get no handler and BUG.I as state, so only the outer
        /// handler reports.
        /// </summary>
        public IDeviceTask XB(SyncCompletedHandler syncCompletedHandler, object userState)
        {
            if (syncState == ZGK.Ready)
            {
                ITK command = za(syncCompletedHandler, userState);
                ((APG)this).NHB.AB(command);
                return command;
            }
            else
            {
                RUK aggregate = new RUK(syncCompletedHandler, userState);
                aggregate.VF((IDeviceTask)NewRefresh(null, BUG.I));
                aggregate.VF((IDeviceTask)za(null, BUG.I));
                ((APG)this).NHB.AB((ITK)aggregate);
                return aggregate;
            }
        }
        public ITK za(SyncCompletedHandler syncCompletedHandler, object userState)
        {
            PQG restore = new PQG(this, syncCompletedHandler, userState);
            return restore;
        }

        /// <summary>
        /// Refresh and Reload behave the same. If already Ready, a TTK built with true is returned
        /// and the device is not touched; otherwise a refresh is queued. Restore goes to XB, and
        /// any other mode throws.
        /// </summary>
        public IDeviceTask YB(OBI mode, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            switch (mode)
            {
                case OBI.Refresh:
                case OBI.Reload:
                    if (SyncState == ZGK.Ready)
                    {
                        return new TTK(true, syncCompletedHandler, userState);
                    }
                    else
                    {
                        return this.Z(syncCompletedHandler, userState);
                    }
                case OBI.Restore:
                    return XB(syncCompletedHandler, userState);
                default:
                    throw new ArgumentOutOfRangeException(MRG.I(81241));
            }
         
        }

        /// <summary>
        /// Returns null for every mode.
        /// </summary>
        public IDeviceTask ZB(OBI mode, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            return null;
        }

        public DHK BB
        {
            get
            {
                return mediumState;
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

        #region IMediumItemSupport Members

        public AHK CB
        {
            get
            {
                return support;
            }
        }

        #endregion

        #region IMediumItemStructure Members

        public string[] GC
        {
            get
            {
                return I;
            }
        }

        public IEncodeParameters HC
        {
            get
            {
                return RQI.AB(TUD.Audio);
            }
        }
        public WXH IC
        {
            get
            {
                return WXH.Artists | WXH.Albums | WXH.Genres;
            }
        }

        #endregion

        #region Device Specific Mebmers
        public RQG JN
        {
            get
            {
                return tracks;
            }
        }

        HDI IMediaModule.JN
        {
            get
            {
                return tracks;
            }
        }

        public WQG TK
        {
            get
            {
                return artists;
            }
        }
        JDI IMediaGroupProvider.TK
        {
                get
                {
                    return artists;
                }
        }
        public WQG UK
        {
            get
            {
                return albums;
            }
        }
        JDI IMediaGroupProvider.UK
        {
            get
            {
                return albums;
            }
        }
        public WQG VK
        {
            get
            {
                return genres;
            }
        }
        JDI IMediaGroupProvider.VK
        {
            get
            {
                return genres;
            }
        }
        public iPodPlaylists SK
        {
            get
            {
                return playlists;
            }
        }
        KCI IPlaylistProvider.SK
        {
            get
            {
                return playlists;
            }
        }
        #endregion

        #region ICommittable Members

        public PMG NHB
        {
            set
            {
                tb = value;
            }
            get
            {
                return tb;
            }
        }

        #endregion

        #region IDataProvider
        /// <summary>
        /// Subscriptions are forwarded to the track list's UZ event.
        /// </summary>
        public event KWH UZ
        {
            add
            {
                ((FTB)tracks).UZ += value;
            }
            remove
            {
                ((FTB)tracks).UZ -= value;
            }
        }
        #endregion

        #region Commands
        #region Refresh
        class OQG : MKG
        {
            QQG device;
            public OQG(QQG device, SyncCompletedHandler syncCompleted, object userState)
                : base(device, userState, syncCompleted)
            {
                this.device = device;
            }

            /// <summary>
            /// Clears tracks and the three groups first, but not playlists. A run that stops or
            /// fails therefore leaves them empty or partly filled. When LKG.I returns true, the run
            /// stops with state Idle, without calling OC and without changing syncVersion.
            /// </summary>
            protected override void WC()
            {
                device.syncState = ZGK.Refreshing;
                VMG mf = ((APG)device).NHB;

                NKG progress = new NKG(this, 2);

                try
                {
                    device.tracks.ListClear();
                    device.albums.Clear();
                    device.artists.Clear();
                    device.genres.Clear();

                    // If the device reports it cannot load, the run ends Idle.
                    bool canLoad = ((HMG)mf).I(true, (JKG)progress);
                    if (!canLoad)
                    {
                        progress.VF();
                        device.syncState = ZGK.Idle;
                        return;
                    }

                    // Used as sets so each distinct name is added to a group once per run.
                    Dictionary<string, string> artistNames = new Dictionary<string, string>();
                    Dictionary<string, string> albumNames = new Dictionary<string, string>();
                    Dictionary<string, string> genreNames = new Dictionary<string, string>();

                    PMG mode = mf.EC();
                    if (LKG.I(progress, 10))
                    {
                        progress.VF();
                        device.syncState = ZGK.Idle;
                        return;
                    }


                    if (LKG.I(progress, 30))
                    {
                        progress.VF();
                        device.syncState = ZGK.Idle;
                        return;
                    }

                    SMG[] records = this.ReadRecords(mf);
                    if (LKG.I(progress, 30))
                    {
                        progress.VF();
                        device.syncState = ZGK.Idle;
                        return;
                    }

                    // Only records whose PB equals QMG.Z become tracks. They are added with
                    // ListAdd and then AU, and their artist, album and genre names feed the
                    // groups.
                    foreach (SMG record in records)
                    {
                        if (record.PB == QMG.Z)
                        {
                            VQG track = new VQG(record);
                            device.tracks.ListAdd(track);
                            track.AU();
                            this.AddName(record.SM, artistNames, device.artists);
                            this.AddName(record.TM, albumNames, device.albums);
                            this.AddName(record.UM, genreNames, device.genres);
                        }
                    }

                    VF = IHK.Succeeded;

                    if (LKG.I(progress, 70))
                    {
                        progress.VF();
                        device.syncState = ZGK.Idle;
                        return;
                    }

                }
                catch
                {
                    // On any exception the lists keep what was loaded so far, and the state
                    // becomes Failed without a new version.
                    VF = IHK.Failed;
                    device.syncState = ZGK.Failed;
                    OC();
                    return;
                }

                // The version increases on every run that gets this far, so consumers can detect
                // a reload.
                device.syncVersion++;
                device.syncState = ZGK.Ready;

                OC();
            }

            /// <summary>
            /// Combines the results of four HB queries in this order: AB, DB, CB, EB. Null or empty
            /// results are skipped. A record returned by more than one query appears more than
            /// once.
            /// </summary>
            private SMG[] ReadRecords(VMG device)
            {
                List<SMG> records = new List<SMG>();
                SMG[] result = device.HB(PMG.AB);
                if (result != null && result.Length > 0)
                {
                    records.AddRange(result);
                }

                SMG[] audios = device.HB(PMG.DB);
                if (audios != null)
                {
                    if (audios.Length > 0)
                    {
                        records.AddRange(audios);
                    }
                }
                SMG[] videos = device.HB(PMG.CB);
                if (videos != null) 
                {
                    if (videos.Length > 0)
                    {
                        records.AddRange(videos);
                    }
                }

                SMG[] images = device.HB(PMG.EB);
                if (images != null && images.Length > 0)
                {
                    records.AddRange(images);
                }
                return records.ToArray();
            }

            /// <summary>
            /// Refreshes the support flags from the device before normal completion.
            /// </summary>
            protected override void XC(SyncCompletedEventArgs e)
            {
                VMG device = ((APG)this.device).NHB;
                if (device != null)
                {
                    this.device.support = device.GC;
                }
                base.XC(e);
            }

            /// <summary>
            /// Ignores null or empty names. The dictionary uses the default comparer, which is
            /// case-sensitive, so "Rock", "Rock", "rock" give two XQG items, each created with id 0
            /// and added through I.
            /// </summary>
            private void AddName(string value, Dictionary<string, string> recordList, WQG itemList)
            {
                if (!System.String.IsNullOrEmpty(value))
                {
                    string data;
                    if (!recordList.TryGetValue(value, out data))
                    {
                        recordList.Add(value, value);

                        XQG item = new XQG(0L, value);
                        int i = itemList.I(item);
                    }
                }
            }
        }
        #endregion
        #region RestoreItems
        class PQG : MKG
        {
            QQG device;
            SMG firstRecord;

            public PQG(QQG device, SyncCompletedHandler syncCompletedHandler, object userState)
                : base(device, userState, syncCompletedHandler)
            {
                if (device == null)
                {
                    throw new ArgumentNullException(MRG.I(81587));
                }
                this.device = device;
            }

            /// <summary>
            /// Unlike refresh, this also clears playlists. The device batch is opened with Z and
            /// always closed in finally, even if a call throws. Items whose FB is false are sent to
            /// WB with KKG.VF. Of the PMG.Z records with PB equal to QMG.Z, only the first passes
            /// this command as its callback; the rest get KKG.VF.
            /// </summary>
            protected override void WC()
            {
                device.syncState = ZGK.Restoring;
                device.tracks.ListClear();
                device.albums.Clear();
                device.artists.Clear();
                device.genres.Clear();
                device.playlists.Clear();

                VMG mf = ((APG)device).NHB;
                try
                {
                    mf.Z();
                    UMG[] items = mf.QB();
                    foreach (UMG item in items)
                    {
                        if (!item.FB)
                        {
                            mf.WB(item.I, KKG.VF);
                        }
                    }

                    SMG[] records = mf.HB(PMG.Z);
                    if (records != null)
                    {
                        if (records.Length > 0)
                        {
                            // Progress is reported before the next record. With 4 records,
                            // stageSize is 25 and the reports are 0, 25, 50, 75, so the last
                            // record is never reported as 100.
                            double stageSize = 100.0 / records.Length;
                            int progress = 0;
                            for (int i = 0; i < records.Length; i++)
                            {
                                if (records[i].PB == QMG.Z)
                                {
                                    if (firstRecord == null)
                                    {
                                        firstRecord = records[i];
                                        bool isOk = mf.KB(records[i].TB, this);
                                    }
                                    else
                                    {
                                        mf.KB(records[i].TB, KKG.VF);
                                    }
                                }
                                progress = (int)((i) * stageSize);
                                if (progress <= 100)
                                {
                                    JC(progress);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    mf.AB();
                }
                // Without a matching record, no device call refers back to this command, so it
                // completes here.
                if (firstRecord == null)
                {
                    base.OC();
                }
            }

            /// <summary>
            /// On success, marks the module Ready and accepts the pending changes in tracks and
            /// playlists; otherwise it is marked Failed.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                if (VF == IHK.Succeeded)
                {
                    device.syncState = ZGK.Ready;

                    device.tracks.AcceptChanges();
                    device.playlists.AcceptChanges();
                }
                else
                {
                    device.syncState = ZGK.Failed;
                }
                base.TC(e);
            }

            protected override void XC(SyncCompletedEventArgs e)
            {
                VMG device = ((APG)this.device).NHB;
                if (device != null)
                {
                    this.device.support = device.GC;
                }

                base.XC(e);
            }
        }
        #endregion
        #endregion
	}
}
