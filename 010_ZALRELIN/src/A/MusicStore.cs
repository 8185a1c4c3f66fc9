/*
 * Music module that loads its list through context.RC.NHB and saves it back under the same
 * KHB.I(1219) key. It exposes that list, a playlist catalog, the supported file types, audio
 * encode parameters and fixed capability flags. XQ rebuilds musicList from the saved ODB record
 * and calls AU on each new PCB. IR writes the current records and accepts the changes. XO records
 * in status whether the sync was cancelled, then starts the base task with BX chained after the
 * caller's callback.
 */
namespace A {
    internal class MusicStore : ReadWriteSync, IMediaModule, NBI, OEI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport {
        private static string[] fileTypes;
        private const string MusicListFile = "Music.list";
        private XZ context;
        private OCB musicList;
        private PlaylistEntryList catalog;
        private StatItem status = new StatItem();
        public MusicStore(XZ context) {
            this.context = context;
            musicList = new OCB(this);
            catalog = new PlaylistEntryList(context);
        }

        static MusicStore() {
            // Nine file-type strings are built once for all instances. GC returns this same shared
            // array each time.
            string[] types = MHB.I(9);
            types[0] = KHB.I(1);
            types[1] = KHB.I(1240);
            types[2] = KHB.I(1247);
            types[3] = KHB.I(1254);
            types[4] = KHB.I(1261);
            types[5] = KHB.I(1268);
            types[6] = KHB.I(1275);
            types[7] = KHB.I(1284);
            types[8] = KHB.I(1291);
            fileTypes = types;
        }

        public IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            // status.I is set before the base task starts, so WO reports Cancel or Success as of
            // this call.
            if (this.SyncState == ZGK.Cancel) {
                this.status.I = ZGK.Cancel;
            } else {
                this.status.I = ZGK.Success;
            }

            // callback comes first in the combined delegate, so the caller's handler runs before
            // BX.
            return base.Z(XHB.I(System.Delegate.Combine(callback, new ZALRELIN.Device.SyncCompletedHandler(this.BX))), state);
        }

        protected override bool XQ(ITK task, object state) {
            // Clearing first means a missing stored list leaves the store empty instead of keeping
            // old entries.
            this.musicList.ListClear();
            ODB list = this.context.RC.NHB<ODB>(KHB.I(1219));
            if (list != null) {
                foreach (PDB record in list.Musics) {
                    PCB music = new PCB(this, record);
                    this.musicList.ListAdd(music);
                    music.AU();
                }
            }

            return true;
        }

        protected override bool IR(ITK task, object state) {
            ODB list = new ODB();
            // AcceptChanges runs before GetRecords and again after a successful save. When NHB
            // returns false, the second call is skipped.
            this.musicList.AcceptChanges();
            list.Musics = this.musicList.GetRecords<PDB>();
            bool saved = this.context.RC.NHB(KHB.I(1219), list);
            if (saved) {
                this.musicList.AcceptChanges();
            }

            return saved;
        }

        public XZ PS {
            get {
                return this.context;
            }
        }

        public HDI JN {
            get {
                return this.musicList;
            }
        }

        public KCI SK {
            get {
                return this.catalog;
            }
        }

        public JDI TK {
            get {
                // Returns null, as UK and VK do.
                return null;
            }
        }

        public JDI UK {
            get {
                return null;
            }
        }

        public JDI VK {
            get {
                return null;
            }
        }

        public string[] GC {
            get {
                return MusicStore.fileTypes;
            }
        }

        public IEncodeParameters HC {
            get {
                return RQI.AB(this.context.SC.ScreenSize, ZALRELIN.Device.MediaType.Audio, TUD.Title | TUD.Artist | TUD.Album | TUD.Genre | TUD.Duration | TUD.AlbumArt);
            }
        }

        public WXH IC {
            get {
                // Fixed flags: read-only, with album art and playlists.
                return WXH.ReadOnly | WXH.HasMusicAlbumArt | WXH.HasPlaylists;
            }
        }

        public SEI WO {
            get {
                return this.status;
            }
        }

        /// <summary>
        /// The three explicit NBI members forward to the inherited ReadWriteSync methods of the
        /// same names.
        /// </summary>
        IDeviceTask NBI.XB(ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            return base.XB(callback, state);
        }

        IDeviceTask NBI.YB(OBI item, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            return base.YB(item, callback, state);
        }

        IDeviceTask NBI.ZB(OBI item, ZALRELIN.Device.SyncCompletedHandler callback, object state) {
            return base.ZB(item, callback, state);
        }
    }
}
