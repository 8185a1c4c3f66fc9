/*
 * Device module that keeps an in-memory copy of the device database's tracks, playlists and
 * artist, album and genre name lists, and syncs it through tasks queued on the device's VC member.
 * Z queues a LoadTask that rebuilds the lists from the database while keeping unsaved local
 * tracks. AB queues one batch of per-track change tasks. XB queues a SaveTask, and puts a fresh
 * load before it unless the data is already loaded. EGB queues a CapacityTask whose totals appear
 * in WO. The syncState field is shared: Z resets it, the tasks write it as they succeed or fail,
 * and XB and YB read it to decide whether a reload is needed; static helpers map between
 * MediaCategoryType, MediaType, PMG and QMG values.
 */
using System;
using System.Collections.Generic;
namespace A
{
    using System;
    using System.Data.SQLite;
    using System.Drawing;

    using MediaTagLib;
    using System.IO;
    using WUL.Multimedia;
    using WUL.Utilities;
    using ZALRELIN.Device;
    internal class IPG : APG, UXH, FHK, ZLG, NBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IPlaylistProvider, IMediaGroupProvider, IFormatSupport
    {
        /// <summary>
        /// Filled once by the static constructor with twelve format strings; GC returns it, and so
        /// does QK for the Podcasts and ITunesU categories.
        /// </summary>
        internal static string[] I;
        /// <summary>
        /// Built lazily on first access to PK and kept for the life of the module.
        /// </summary>
        private PPG categories;
        private PlayableMediaList tracks;
        private iPodPlaylists playlists;
        /// <summary>
        /// The three name lists are emptied and refilled by every LoadTask run and emptied by
        /// SaveTask; AddName keeps each name to one entry per load.
        /// </summary>
        private WQG artists = new WQG();
        private WQG albums = new WQG();
        private WQG genres = new WQG();
        /// <summary>
        /// Set to ZGK.Z when a load is queued, ZGK.AB after a load or save succeeds or when the
        /// load finds database.BB true, ZGK.CB after a failure, ZGK.BB while a save runs, and ZGK.I
        /// when a load stops at an LKG checkpoint.
        /// </summary>
        private ZGK syncState; 
        private const DHK storageKind = DHK.AB;
        /// <summary>
        /// Starts as an empty CMG and is replaced only when a CapacityTask runs; WO returns
        /// whatever was stored last.
        /// </summary>
        private CMG capacity = new CMG();
        /// <summary>
        /// The track and playlist collections are created eagerly and both take this module as
        /// their owner.
        /// </summary>
        public IPG(DMG device) : base(device)
        {
            tracks = new PlayableMediaList(this);
            playlists = new iPodPlaylists(this);
        }
        /// <summary>
        /// Runs once before IPG is first used; each entry is taken from an MRG lookup and stored
        /// unchanged.
        /// </summary>
        static IPG()
        {
            string[] formats = new string[12]; 
            formats[0] = MRG.I(81256);
            formats[1] = MRG.I(81263);
            formats[2] = MRG.I(81270);
            formats[3] = MRG.I(81277);
            formats[4] = MRG.I(81284);
            formats[5] = MRG.I(3391);
            formats[6] = MRG.I(81291);
            formats[7] = MRG.I(81298);
            formats[8] = MRG.I(81305);
            formats[9] = MRG.I(81312);
            formats[10] = MRG.I(81319);
            formats[11] = MRG.I(81326);
            I = formats;
        }
        /// <summary>
        /// The database is disposed only on an explicit Dispose, not from the finalizer, and is
        /// skipped when Database is null because the device has no VC.
        /// </summary>
        protected override void RS(bool disposing)
        {
            base.RS(disposing);
            if (disposing)
            {
                if (Database != null)
                {
                    Database.Dispose();
                }
            }
        }
        /// <summary>
        /// Music and Audiobooks share QQG's list, Podcasts and ITunesU share this class's list, and
        /// four video categories share CQG's list; any other category, e.g. Movies, gets a new
        /// empty array rather than null.
        /// </summary>
        public string[] QK(MediaCategoryType category)
        {
            switch (category)
            {
                case MediaCategoryType.Music:
                case MediaCategoryType.Audiobooks:
                    return QQG.I;
                case MediaCategoryType.Podcasts:
                case MediaCategoryType.ITunesU:
                    return IPG.I;
                case MediaCategoryType.Videos:
                case MediaCategoryType.TVShows:
                case MediaCategoryType.MusicVideos:
                case MediaCategoryType.HomeVideos:
                    return CQG.I;
                default:
                    return new string[0];
            }
        }
        /// <summary>
        /// The profile starts as Video and switches to Music for Music and Audiobooks, or for
        /// Podcasts and ITunesU items whose media type is Music; a video podcast therefore stays
        /// Video, as does Movies or any other category.
        /// </summary>
        public IEncodeParameters RK(MediaType mediaType, MediaCategoryType category)
        {
            MediaType profileType = MediaType.Video; 
            switch (category)
            {
                case MediaCategoryType.Music:
                case MediaCategoryType.Audiobooks:
                    profileType = MediaType.Music;
                    break;
                case MediaCategoryType.Podcasts:
                case MediaCategoryType.ITunesU:
                    if (mediaType == MediaType.Music)
                    {
                        profileType = MediaType.Music;
                    }
                    break;
            }
            // The device's screen size from SC is passed for both profile types, together with the
            // fixed TUD.AB.
            return RQI.AB(ps.SC.ScreenSize, profileType, TUD.AB);
        }
        /// <summary>
        /// Always the video profile, the same value RK returns for video categories.
        /// </summary>
        public IEncodeParameters HC
        {
            get
            {
                return RQI.AB(ps.SC.ScreenSize, MediaType.Video, TUD.AB);
            }
        }
        public WXH IC
        {
            get
            {
                return WXH.IB;
            }
        }
        public string[] GC
        {
            get
            {
                return I;
            }
        }
        /// <summary>
        /// The state is reset before the task is queued, so YB stops treating the earlier data as
        /// loaded while this load runs; the task is handed to VC.I and then started with IB.
        /// </summary>
        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            syncState = ZGK.Z;
            LoadTask task = CreateLoadTask(completed, state);
            ps.VC.I(task);
            task.IB();
            return task;
        }
        private LoadTask CreateLoadTask(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return new LoadTask(this, completed, state);
        }
        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return AB(completed, null, state);
        }
        /// <summary>
        /// The batch is queued through VC.AB; unlike Z and EGB, this path does not call IB on the
        /// returned task.
        /// </summary>
        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            RUK batch = CreateChangesTask(completed, itemCompleted, state);
            ps.VC.AB(batch);
            return batch;
        }
        /// <summary>
        /// Builds one RUK carrying the caller's completed handler and state, and adds one task per
        /// pending track change in the order GetChanges returns them; each item task gets
        /// itemCompleted and the same state, and with no pending changes the batch is empty.
        /// </summary>
        private RUK CreateChangesTask(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            RUK batch = new RUK(completed, state);
            PlayableMedia change;
            PlayableMedia[] changes = tracks.GetChanges();
            int index = 0;
            while (index < changes.Length)
            {
                change = changes[index];
                batch.VF(change.AF(itemCompleted, state));
                index++;
            }
            return batch;
        }
        /// <summary>
        /// With the state at ZGK.AB only the save is queued; otherwise a batch runs a fresh load
        /// first and then the save, both built with no completed handler and BUG.I as state, so
        /// only the batch's handler reports back to the caller.
        /// </summary>
        public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            ITK saveTask;
            if (syncState == ZGK.AB)
            {
                saveTask = yy(completed, state);
                ps.VC.AB(saveTask);
                return saveTask;
            }
            RUK batch = new RUK(completed, state);
            batch.VF(CreateLoadTask(null, BUG.I));
            batch.VF(yy(null, BUG.I));
            ps.VC.AB(batch);
            return batch;
        }
        /// <summary>
        /// Only builds the task; the caller decides whether to queue it alone or inside a batch.
        /// </summary>
        public ITK yy(ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            SaveTask task = new SaveTask(this, completed, state);
            return task;
        }
        /// <summary>
        /// Modes OBI.Z and OBI.AB load, except that with the state at ZGK.AB they return a TTK
        /// built with true instead of reloading; mode OBI.BB saves through XB; any other mode
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public IDeviceTask YB(OBI mode, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            switch (mode)
            {
                case OBI.Z:
                case OBI.AB:
                    if (SyncState == ZGK.AB)
                    {
                        return new TTK(true, completed, state);
                    }
                    return this.Z(completed, state);
                case OBI.BB:
                    return this.XB(completed, state);
                default:
                    throw new ArgumentOutOfRangeException(MRG.I(81241));
            }
        }
        public IDeviceTask ZB(OBI mode, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return null;
        }
        /// <summary>
        /// Queues the task through VC.I and starts it with IB; the new totals reach WO when the
        /// task's WC runs.
        /// </summary>
        public IDeviceTask EGB(ZALRELIN.Device.SyncCompletedHandler completed)
        {
            CapacityTask task = new CapacityTask(this, completed);
            ps.VC.I(task);
            task.IB();
            return task;
        }
        /// <summary>
        /// Videos, Movies and HomeVideos all map to PMG.BB, and unknown categories fall back to
        /// Music's PMG.AB. This is not the exact inverse of OHB: a HomeVideos track maps to PMG.BB,
        /// which OHB turns into Videos, and OHB's PMG.IB case is never produced here.
        /// </summary>
        public static PMG NHB(MediaCategoryType category)
        {
            switch (category)
            {
                case MediaCategoryType.Music:
                    return PMG.AB;
                case MediaCategoryType.Videos:
                case MediaCategoryType.Movies:
                    return PMG.BB;
                case MediaCategoryType.Podcasts:
                    return PMG.CB;
                case MediaCategoryType.ITunesU:
                    return PMG.EB;
                case MediaCategoryType.TVShows:
                    return PMG.FB;
                case MediaCategoryType.MusicVideos:
                    return PMG.GB;
                case MediaCategoryType.Audiobooks:
                    return PMG.DB;
                case MediaCategoryType.HomeVideos:
                    return PMG.BB;
                default:
                    return PMG.AB;
            }
        }
        /// <summary>
        /// Any kind without a case, PMG.Z included, maps to Music.
        /// </summary>
        public static MediaCategoryType OHB(PMG kind)
        {
            switch (kind)
            {
                case PMG.AB:
                    return MediaCategoryType.Music;
                case PMG.BB:
                    return MediaCategoryType.Videos;
                case PMG.CB:
                    return MediaCategoryType.Podcasts;
                case PMG.DB:
                    return MediaCategoryType.Audiobooks;
                case PMG.EB:
                    return MediaCategoryType.ITunesU;
                case PMG.FB:
                    return MediaCategoryType.TVShows;
                case PMG.GB:
                    return MediaCategoryType.MusicVideos;
                case PMG.IB:
                    return MediaCategoryType.HomeVideos;
                default:
                    return MediaCategoryType.Music;
            }
        }
        /// <summary>
        /// Only QMG.Z, QMG.AB and QMG.BB have a media type; every other value gives
        /// MediaType.NoMask.
        /// </summary>
        public static MediaType NHB(QMG kind)
        {
            switch (kind)
            {
                case QMG.Z:
                    return MediaType.Music;
                case QMG.BB:
                    return MediaType.Podcasts;
                case QMG.AB:
                    return MediaType.Video;
                default:
                    return MediaType.NoMask;
            }
        }
        /// <summary>
        /// Creates the PPG on first read and returns the same instance afterwards.
        /// </summary>
        internal PPG PK
        {
            get
            {
                if (categories == null)
                {
                    categories = new PPG(this);
                }
                return categories;
            }
        }
        /// <summary>
        /// Explicit interface member that hands out the same lazily built PPG as PK.
        /// </summary>
        YXH UXH.PK
        {
            get
            {
                return PK;
            }
        }
        public XXH NK
        {
            get
            {
                return tracks;
            }
        }
        public KCI SK
        {
            get
            {
                return playlists;
            }
        }
        public JDI TK
        {
            get
            {
                return artists;
            }
        }
        public JDI UK
        {
            get
            {
                return albums;
            }
        }
        public JDI VK
        {
            get
            {
                return genres;
            }
        }
        public DHK BB
        {
            get
            {
                return storageKind;
            }
        }
        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
        }
        /// <summary>
        /// Read from the track list through its FTB interface, so it changes whenever the list's
        /// version changes.
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return ((FTB)tracks).SyncVersion;
            }
        }
        public CMG WO
        {
            get
            {
                return capacity;
            }
        }
        /// <summary>
        /// Read from the connection on every access rather than stored here.
        /// </summary>
        public AHK CB
        {
            get
            {
                return Connection.GC;
            }
        }
        /// <summary>
        /// Calls Z on the owner's database and then completes; it is built with no state object.
        /// </summary>
        private class BeginTask : MKG
        {
            private IPG owner;
            public BeginTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed) : base(owner, null, completed)
            {
                this.owner = owner;
            }
            protected override void WC()
            {
                owner.Database.Z();
                OC();
            }
        }
        /// <summary>
        /// Calls AB on the owner's database and then completes with the caller's state.
        /// </summary>
        private class EndTask : MKG
        {
            private IPG owner;
            public EndTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed, object state) : base(owner, state, completed)
            {
                this.owner = owner;
            }
            protected override void WC()
            {
                owner.Database.AB();
                OC();
            }
        }
        /// <summary>
        /// Looks for image files in a folder under the root directory of the device's first EC
        /// entry and adds one record per readable file to a photo database opened through ULG,
        /// calling JC after each file.
        /// </summary>
        private class PhotoImportTask : MKG
        {
            private IPG owner;
            public PhotoImportTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed, object state) : base(owner, state, completed)
            {
                this.owner = owner;
            }
            protected override void WC()
            {
                DMG device = owner.ps;
                // With no EC entries, no folder, no matching files or a database that fails to
                // open, nothing is added and the task simply completes.
                if (device.FC.DE.KBB.EC.Length > 0)
                {
                    string rootPath = device.FC.DE.KBB.EC[0].RootDirectory.Name;
                    string photoFolder = Path.Combine(rootPath, MRG.I(10206));
                    string[] files = FindImageFiles(photoFolder);
                    if (files != null)
                    {
                        if (files.Length > 0) 
                        {
                            JLG photoDatabase;
                            bool opened = ULG.I(1, device.VC.JB, string.Empty, device.VC.FB, out photoDatabase);
                            if (opened)
                            {
                                double step = files.Length / 100d;
                                int progress = 1;
                                // Ids start at the value from QLG.I and rise by one per file,
                                // including files whose record could not be built, so a failed
                                // file leaves a gap in the ids.
                                long nextId = QLG.I();
                                // One list is shared by every CreatePhoto call in this run and is
                                // passed on to NLG.I.
                                List<string> thumbnails = new List<string>();
                                string file; 
                                int index = 0; 
                                while (index < files.Length)
                                {
                                    file = files[index];
                                    OLG photo = CreatePhoto(nextId, file, rootPath, thumbnails);
                                    if (photo != null)
                                    {
                                        ULG.I(photoDatabase, photo, photo.RM);
                                    }
                                    base.JC((int)(progress * step));
                                    nextId++;
                                    index++;
                                }
                            }
                        }
                    }
                }
                OC();
            }
            /// <summary>
            /// Logs through VPK and returns null when the file cannot be opened or NLG.I throws, so
            /// one bad file does not stop the import; the thumbnail that NLG.I returns is not kept.
            /// </summary>
            private OLG CreatePhoto(long id, string path, string rootPath, List<string> thumbnails)
            {
                try
                {
                    string fileName = Path.GetFileName(path);
                    OLG photo = new OLG();
                    photo.TB = id;
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        Bitmap thumbnail;
                        NLG.I(photo, fileName, stream, PMG.Z, rootPath, thumbnails, out thumbnail);
                        stream.Close();
                    }
                    return photo;
                }
                catch (Exception ex)
                {
                    VPK.I(MRG.I(81333), ex);
                }
                return null;
            }
            /// <summary>
            /// Searches the folder and all its subfolders once per pattern and appends every match,
            /// so a file matching two patterns appears twice. Returns null when the folder does not
            /// exist or a search throws, and an empty array when nothing matches.
            /// </summary>
            private string[] FindImageFiles(string folder)
            {
                try
                {
                    if (Directory.Exists(folder))
                    {
                        List<string> files = new List<string>();
                        string[] patterns = new string[9]; 
                        patterns[0] = MRG.I(81376);
                        patterns[1] = MRG.I(81387);
                        patterns[2] = MRG.I(81398);
                        patterns[3] = MRG.I(81409);
                        patterns[4] = MRG.I(81420);
                        patterns[5] = MRG.I(81431);
                        patterns[6] = MRG.I(81442);
                        patterns[7] = MRG.I(81453);
                        patterns[8] = MRG.I(81464);
                        string pattern; 
                        int index = 0; 
                        while (index < patterns.Length)
                        {
                            pattern = patterns[index];
                            string[] found = Directory.GetFiles(folder, pattern, SearchOption.AllDirectories);
                            if (found != null)
                            {
                                if (found.Length > 0)
                                {
                                    files.AddRange(found);
                                }
                            }
                            index++;
                        }
                        return files.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(MRG.I(81475), ex);
                }
                return null;
            }
        }
        /// <summary>
        /// Rebuilds the track list and the three name lists from the database while keeping local
        /// tracks that were changed or added and not yet saved; TC then calls NHB on the track list
        /// before the base completion runs.
        /// </summary>
        private class LoadTask : MKG
        {
            private IPG owner;
            public LoadTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed, object state) : base(owner, state, completed)
            {
                this.owner = owner;
            }
            protected override void WC()
            {
                VMG database = owner.Database;
                base.SC = IHK.AB;
                // When database.BB is true nothing is read: the state becomes ZGK.AB and the task
                // completes at once.
                if (database.BB)
                {
                    owner.syncState = ZGK.AB;
                    base.SC = IHK.BB;
                    OC();
                    return;
                }
                NKG progress = new NKG(this, 2);
                // If HMG.I returns false, the state becomes ZGK.CB and the progress object's CB
                // value is copied into VF before the task completes.
                if (!((HMG)database).I(true, progress))
                {
                    owner.syncState = ZGK.CB;
                    base.VF = progress.CB;
                    base.SC = IHK.BB;
                    OC();
                    return;
                }
                try
                {
                    // Holding SyncRoot keeps other users of the track list out while it is emptied
                    // and refilled.
                    lock (owner.tracks.SyncRoot)
                    {
                        Dictionary<long, PlayableMedia> changed = new Dictionary<long, PlayableMedia>();
                        Dictionary<long, PlayableMedia> added = new Dictionary<long, PlayableMedia>();
                        int index;
                        PlayableMedia track;
                        // Tracks whose OB carries the OSG.I flag are kept as changed, those
                        // carrying OSG.Z as added, each keyed by TB; two tracks with the same TB
                        // make Add throw, and the catch below turns that into a failed load.
                        for (index = owner.tracks.Count - 1; index >= 0; index--)
                        {
                            track = (PlayableMedia)owner.tracks[index];
                            if ((track.OB & OSG.I) == OSG.I)
                            {
                                changed.Add(track.TB, track);
                            }
                            if ((track.OB & OSG.Z) == OSG.Z)
                            {
                                added.Add(track.TB, track);
                            }
                        }
                        // The lists are emptied before the database is read and are refilled from
                        // its entries and the kept local tracks.
                        owner.tracks.ListClear();
                        owner.albums.Clear();
                        owner.artists.Clear();
                        owner.genres.Clear();
                        // These dictionaries let each name appear once per list during this load;
                        // the default string comparison is ordinal and case-sensitive, so Rock and
                        // rock are two names.
                        Dictionary<string, string> artistNames = new Dictionary<string, string>();
                        Dictionary<string, string> albumNames = new Dictionary<string, string>();
                        Dictionary<string, string> genreNames = new Dictionary<string, string>();
                        PMG kind = database.EC();
                        SMG[] entries = database.HB(kind);
                        // LKG.I is checked after the entries are read and again after they are
                        // merged; when it returns true, progress.VF is called, the state becomes
                        // ZGK.I and the method returns, while the finally block still calls DB.
                        if (LKG.I(progress, 10))
                        {
                            progress.VF();
                            owner.syncState = ZGK.I;
                            return;
                        }
                        SMG entry;
                        int entryIndex = 0; 
                        PlayableMedia newTrack;
                        // An entry becomes a new track only if its TB matches neither a changed
                        // nor an added local track; e.g. entry 42 is skipped when track 42 was
                        // edited locally, and the edited object is put back below instead.
                        while (entryIndex < entries.Length)
                        {
                            entry = entries[entryIndex];
                            if (!added.ContainsKey(entry.TB))
                            {
                                if (!changed.ContainsKey(entry.TB))
                                {
                                    newTrack = new PlayableMedia(entry);
                                    owner.tracks.Add(newTrack);
                                    newTrack.AU();
                                    AddName(entry.SM, artistNames, owner.artists);
                                    AddName(entry.TM, albumNames, owner.albums);
                                    AddName(entry.UM, genreNames, owner.genres);
                                }
                            }
                            entryIndex++;
                        }
                        if (LKG.I(progress, 60))
                        {
                            progress.VF();
                            owner.syncState = ZGK.I;
                            return;
                        }
                        // Kept local tracks go back through ListAdd unless their FAB equals
                        // IWH.AB, and their names join the name lists; database rows instead use
                        // Add followed by AU.
                        foreach (KeyValuePair<long, PlayableMedia> pair in changed)
                        {
                            if (pair.Value.FAB != IWH.AB)
                            {
                                owner.tracks.ListAdd(pair.Value);
                                AddName(pair.Value.SM, artistNames, owner.artists);
                                AddName(pair.Value.TM, albumNames, owner.albums);
                                AddName(pair.Value.UM, genreNames, owner.genres);
                            }
                        }
                        foreach (KeyValuePair<long, PlayableMedia> pair in added)
                        {
                            if (pair.Value.FAB != IWH.AB)
                            {
                                owner.tracks.ListAdd(pair.Value);
                                AddName(pair.Value.SM, artistNames, owner.artists);
                                AddName(pair.Value.TM, albumNames, owner.albums);
                                AddName(pair.Value.UM, genreNames, owner.genres);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception inside the lock logs its message, sets VF to IHK.BB and the
                    // state to ZGK.CB, and completes the task; the finally block still calls DB.
                    VPK.I(String.Format(MRG.I(81520), ex.Message), UPK.CB);
                    base.VF = IHK.BB;
                    owner.syncState = ZGK.CB;
                    OC();
                    return;
                }
                finally
                {
                    if (database != null)
                    {
                        database.DB();
                    }
                }
                owner.syncState = ZGK.AB;
                OC();
            }
            /// <summary>
            /// Skips null or empty names and adds an XQG with id 0 for each name not yet seen in
            /// this load.
            /// </summary>
            private void AddName(string name, Dictionary<string, string> seen, WQG list)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    string existing;
                    if (!seen.TryGetValue(name, out existing))
                    {
                        seen.Add(name, name);
                        XQG item = new XQG(0L, name);
                        list.I(item);
                    }
                }
            }
            /// <summary>
            /// Calls NHB on the track list through FTB before the base completion logic runs.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                ((FTB)owner.tracks).NHB();
                base.TC(e);
            }
        }
        /// <summary>
        /// Clears every in-memory list, calls WB with KKG.VF for each QB item whose FB is false,
        /// then passes itself to database.GB for the kind from EC; Z and AB bracket this work, and
        /// AB runs even when a step throws.
        /// </summary>
        private class SaveTask : MKG
        {
            private IPG owner;
            public SaveTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed, object state) : base(owner, state, completed)
            {
                // A null owner is rejected here rather than failing later inside WC.
                if (owner == null)
                {
                    throw new ArgumentNullException(MRG.I(81587));
                }
                this.owner = owner;
            }
            protected override void WC()
            {
                // The lists, playlists included, are emptied before any database call; TC accepts
                // changes on them only when the task ends with IHK.AB.
                owner.syncState = ZGK.BB;
                owner.tracks.ListClear();
                owner.albums.Clear();
                owner.artists.Clear();
                owner.genres.Clear();
                owner.playlists.Clear();
                VMG database = owner.Database;
                try
                {
                    database.Z();
                    UMG item;
                    UMG[] items = database.QB();
                    int index = 0;
                    while (index < items.Length)
                    {
                        item = items[index];
                        if (!item.FB)
                        {
                            database.WB(item.I, KKG.VF);
                        }
                        index++;
                    }
                    database.GB(database.EC(), this);
                }
                finally
                {
                    database.AB();
                }
            }
            /// <summary>
            /// With VF equal to IHK.AB the state returns to ZGK.AB and playlists and tracks accept
            /// their changes; any other result leaves the state at ZGK.CB.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                if (base.VF == IHK.AB)
                {
                    owner.syncState = ZGK.AB;
                    owner.playlists.AcceptChanges();
                    owner.tracks.AcceptChanges();
                }
                else 
                {
                    owner.syncState = ZGK.CB;
                }
                base.TC(e);
            }
        }
        /// <summary>
        /// Sums item count and size over every category in PK, mapping each category's BL to a kind
        /// through NHB, and stores the totals as the module's capacity; e.g. categories with 10
        /// items of 1,000 bytes and 5 items of 500 bytes give CMG(15, 1500).
        /// </summary>
        private class CapacityTask : MKG
        {
            private IPG owner;
            public CapacityTask(IPG owner, ZALRELIN.Device.SyncCompletedHandler completed) : base(owner, null, completed)
            {
                this.owner = owner; 
            }
            protected override void WC()
            {
                int totalCount = 0;
                // The size total is a long, so byte sums beyond the int range still fit; the count
                // total is an int.
                long totalSize = 0L;
                VMG database = owner.Database; 
                ((HMG)database).I(new KKG());
                int count;
                long size;
                foreach (QPG category in owner.PK)
                {
                    database.EB(out count, IPG.NHB(category.BL));
                    database.FB(out size, IPG.NHB(category.BL), new KKG());
                    totalCount += count;
                    totalSize += size;
                }

                // The totals replace the old CMG in a single assignment before the task completes.
                owner.capacity = new CMG(totalCount, totalSize);
                OC();
            }
        }
    }
}
