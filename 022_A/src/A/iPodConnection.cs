/*
 * Models device playlists, their song entries and a media module's categories as change-tracked
 * records, and turns pending changes into asynchronous operations against a device database. Each
 * editable object reads its change status (FAB), adds Updating or Deleting to its state flags and
 * builds an MKG-derived operation. That operation's WC picks database calls by the status current
 * when it runs, and its TC or XC clears flags, finishes on success and notifies the caller. AF
 * only builds an operation, so RUK groups can compose several; AB builds through AF and queues the
 * result on the database. The module class CQG loads or refreshes the whole library into
 * categories and tracks syncState and syncVersion.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using ZALRELIN.Device;

    /// <summary>
    /// A playlist entry that points at a song by reference ID. Its record lives in base.BT, and the
    /// base type supplies the change status FAB and the previously accepted record JGB, which
    /// MoveItem and UpdatePlaylist use to find the old song reference.
    /// </summary>
    internal class iPodPlaylistItem : GTB<iPodPlaylistItem.ItemRecord>, OCI, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        /// <summary>
        /// Back-reference used both for the playlist ID passed to database calls and for reaching
        /// the database through playlist.NHB.
        /// </summary>
        private iPodPlaylist playlist;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isChecked;
        private IPlayableMediaInfo itemStatus;
        /// <summary>
        /// Flag set: AF adds Deleting or Updating, and ItemSyncOperation.TC removes Pending,
        /// Updating and Deleting whatever the outcome.
        /// </summary>
        private QXH state;

        /// <summary>
        /// songReferenceID is stored as both record ID (I) and song reference (Z), so TB and KL
        /// start equal; for example (pl, 42, 3) gives I = 42, Z = 42, rl = 3.
        /// </summary>
        public iPodPlaylistItem(iPodPlaylist vpg, long songReferenceID, int playOrder)
        {
            this.playlist = vpg;
            base.BT = new ItemRecord(songReferenceID, songReferenceID, playOrder);
        }

        /// <summary>
        /// Play order defaults to 0.
        /// </summary>
        public iPodPlaylistItem(iPodPlaylist vpg, long songReferenceID) :
            this(vpg, songReferenceID, 0)
        {
        }

        /// <summary>
        /// The operation is built by AF and queued on the playlist's database. That database is
        /// reached through the playlist's owner, so the playlist must already belong to a
        /// collection.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            ITK tk = AF(completedHandler, asyncState);
            this.playlist.NHB.AB(tk);
            return tk;
        }

        /// <summary>
        /// Only marks state and builds the operation; nothing is queued. Deleted adds Deleting,
        /// Added or Modified add Updating, and Unchanged leaves state alone. The operation still
        /// reads the status again when it runs.
        /// </summary>
        public ITK AF(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            switch (base.FAB)
            {
                case IWH.Deleted:
                    this.state |= QXH.Deleting;
                    break;

                case IWH.Added:
                case IWH.Modified:
                    this.state |= QXH.Updating;
                    break;
            }
            return new ItemSyncOperation(this.playlist, this, completedHandler, asyncState);
        }

        object IObjectIdentifiable.TB
        {
            get { return base.BT.I; }
        }

        /// <summary>
        /// Record ID, which the constructor sets to the song reference.
        /// </summary>
        public long TB
        {
            get { return base.BT.I; }
        }

        /// <summary>
        /// Song reference this entry points at; it is the value passed to the database add and
        /// remove calls.
        /// </summary>
        public long KL
        {
            get { return base.BT.Z; }
        }

        object OCI.KL
        {
            get { return base.BT.Z; }
        }

        /// <summary>
        /// Play order, read from and written straight into the current record.
        /// </summary>
        public int LL
        {
            get { return base.BT.rl; }
            set { base.BT.rl = value; }
        }

        public bool Checked
        {
            get { return this.isChecked; }
            set { this.isChecked = value; }
        }

        public IPlayableMediaInfo NL
        {
            get { return this.itemStatus; }
            set { this.itemStatus = value; }
        }

        /// <summary>
        /// Applies one entry's pending change to the device database and reports the result through
        /// the item-level callback.
        /// </summary>
        private class ItemSyncOperation : MKG
        {
            private iPodPlaylist playlist;
            private SyncItemCompletedHandler completedHandler;
            private iPodPlaylistItem item;
            private JHK action;

            /// <summary>
            /// ATG.I goes to the base as its completion argument, and the caller's handler is kept
            /// separately and invoked from TC. A null playlist throws, but the item is not checked.
            /// </summary>
            public ItemSyncOperation(iPodPlaylist iPodPlaylist, iPodPlaylistItem iPodPlaylistItem, SyncItemCompletedHandler completedDelegate, object asyncState) :
                base(iPodPlaylist, asyncState, ATG.I)
            {
                if (iPodPlaylist == null)
                {
                    throw new ArgumentNullException(MRG.I(82285));
                }
                this.playlist = iPodPlaylist;
                this.item = iPodPlaylistItem;
                this.completedHandler = completedDelegate;
            }

            /// <summary>
            /// For Added and Deleted, action is assigned after the database call returns; for
            /// Modified it is assigned before. TC reports whatever action holds when it runs.
            /// </summary>
            protected override void WC()
            {
                VMG database = this.playlist.NHB;
                IWH status = this.item.FAB;
                switch (status)
                {
                    case IWH.Added:
                        this.AddItem(database, this);
                        this.action = JHK.Created;
                        return;

                    case IWH.Deleted:
                        this.RemoveItem(database, this);
                        this.action = JHK.Deleted;
                        return;

                    case IWH.Modified:
                        this.action = JHK.Modified;
                        this.MoveItem(database, this);
                        return;
                    // For an unchanged item, the operation completes without any database work.
                    case IWH.Unchanged:
                        base.OC();
                        return;
                }
            }

            /// <summary>
            /// Flags are cleared first, so the entry leaves its busy state even on failure. AU is
            /// called only on Success, and the handler receives the user state (base.Z), the
            /// playlist, the status, 0, VF and the action before base.TC runs.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                this.item.state &= ~(QXH.Pending | QXH.Updating | QXH.Deleting);
                if (base.SC == IHK.Success)
                {
                    this.item.AU();
                }
                if (this.completedHandler != null)
                {
                    this.completedHandler(this.item, new SyncItemCompletedEventArgs(base.Z, this.playlist, base.SC, 0, base.VF, this.action));
                }
                base.TC(e);
            }

            /// <summary>
            /// Re-reads the playlist's database record by ID and adds the song to that record's ID,
            /// using this operation as the sink. It then replaces the playlist's record with the
            /// fetched one through ND, so title, dates and flags follow the database.
            /// </summary>
            private void AddItem(VMG database, JKG sink)
            {
                UMG umg = database.RB(this.playlist.TB);
                bool flag = database.YB(umg.I, this.item.KL, sink);
                this.playlist.ND(umg);
            }

            /// <summary>
            /// A playlist ID of 0 is treated as having nothing to remove from, so the sink
            /// completes at once without a database call.
            /// </summary>
            private void RemoveItem(VMG database, JKG sink)
            {
                if (this.playlist.TB == 0L)
                {
                    sink.OC();
                }
                else
                {
                    bool flag = database.ZB(this.playlist.TB, this.item.KL, sink);
                }
            }

            /// <summary>
            /// Uses a child sink sized for two steps, advanced by PD before each call. It removes
            /// the old song reference taken from the accepted record (JGB.Z) and then adds the
            /// current KL; changing Z from 5 to 9 removes 5 and adds 9.
            /// </summary>
            private void MoveItem(VMG database, JKG sink)
            {
                NKG sinkChild = new NKG(sink, 2);
                sinkChild.PD();
                bool flag = database.ZB(this.playlist.TB, this.item.JGB.Z, sinkChild);
                sinkChild.PD();
                bool flag2 = database.YB(this.playlist.TB, this.item.KL, sinkChild);
                sinkChild.OC();
            }
        }

        public class ItemRecord : HTB
        {
            public long I;
            public int rl;
            public long Z;

            public ItemRecord()
            {
            }

            public ItemRecord(long referenceID, long songReferenceId, int playOrder)
            {
                this.I = referenceID;
                this.Z = songReferenceId;
                this.rl = playOrder;
            }
        }
    }

    /// <summary>
    /// Entry list bound to one playlist; each new entry is created with that playlist. The explicit
    /// PCI members unbox their object argument with (long), so passing a boxed int throws
    /// InvalidCastException.
    /// </summary>
    internal class iPodPlaylistItems : ZALRELIN.Device.DataItemList<iPodPlaylistItem, OCI>, PCI, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private iPodPlaylist playlist;

        public iPodPlaylistItems(iPodPlaylist playlist)
        {
            this.playlist = playlist;
        }

        /// <summary>
        /// After base handling, a Reject, Accept or Delete on the list calls BAB on the playlist
        /// only while the playlist is Unchanged. A playlist already Added, Modified or Deleted
        /// keeps its status.
        /// </summary>
        protected override void OL(NWH e)
        {
            base.OL(e);
            switch (e.I)
            {
                case JWH.Reject:
                case JWH.Accept:
                case JWH.Delete:
                    if (this.playlist.FAB == IWH.Unchanged)
                    {
                        this.playlist.BAB();
                    }
                    break;
            }
        }

        OCI PCI.I(object songReferenceID)
        {
            return this.I((long) songReferenceID);
        }

        /// <summary>
        /// Creates an entry with play order 0 and appends it. There is no check for an existing
        /// entry with the same reference, so a song can be listed twice.
        /// </summary>
        public OCI I(long songReferenceID)
        {
            iPodPlaylistItem tpg = new iPodPlaylistItem(this.playlist, songReferenceID);
            base.Add(tpg);
            return tpg;
        }

        /// <summary>
        /// Linear scan by song reference that returns the first match, or null.
        /// </summary>
        public OCI QL(long songReferenceId)
        {
            foreach (iPodPlaylistItem tpg in this)
            {
                if (tpg.KL == songReferenceId)
                {
                    return tpg;
                }
            }
            return null;
        }

        /// <summary>
        /// Routes to OD, which searches the same way as QL.
        /// </summary>
        OCI PCI.QL(object songReferenceId)
        {
            return this.OD((long) songReferenceId);
        }

        /// <summary>
        /// Linear scan by song reference that returns the first match, or null.
        /// </summary>
        public OCI OD(long songReferenceId)
        {
            foreach (iPodPlaylistItem tpg in this)
            {
                if (tpg.KL == songReferenceId)
                {
                    return tpg;
                }
            }
            return null;
        }

        bool PCI.SL(object songReferenceId)
        {
            return this.SL((long) songReferenceId);
        }

        /// <summary>
        /// Walks from the end, compares each entry's record ID (TB) and removes only the last
        /// match, returning true. For references [5, 7, 5], removing 5 drops index 2 and leaves [5,
        /// 7]; no match returns false.
        /// </summary>
        public bool SL(long songReferenceId)
        {
            int index = base.Count - 1;
            while (index >= 0)
            {
                OCI tpg = base[index];
                if ((long) ((IObjectIdentifiable) tpg).TB == songReferenceId)
                {
                    base.RemoveAt(index);
                    return true;
                }
                index--;
            }
            return false;
        }

        bool PCI.QN(OCI item)
        {
            return base.Contains(item);
        }

        void PCI.Clear()
        {
            base.Clear();
        }

        bool PCI.RN(OCI tpg)
        {
            return base.Remove(tpg);
        }

        void PCI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        OCI PCI.get_SN(int index)
        {
            return base[index];
        }
    }

    /// <summary>
    /// A playlist record together with its entry list. The properties below expose record fields
    /// and test flag bits of the kind (qz) and attribute (ra) values.
    /// </summary>
    internal class iPodPlaylist : GTB<iPodPlaylist.PlaylistRecord>, LCI, AYH, IEditableTitle, IRecordTitle, ITimestampedItem, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        /// <summary>
        /// A new playlist starts as Pending; one loaded from a database record starts with no
        /// flags.
        /// </summary>
        private QXH state;
        /// <summary>
        /// Must be set through IAB before AB or any NHB property is used, since each of them
        /// dereferences it.
        /// </summary>
        private iPodPlaylists owner;
        private iPodPlaylistItems items;

        /// <summary>
        /// Builds a new playlist with Normal kind and both timestamps set to the current local
        /// time.
        /// </summary>
        public iPodPlaylist(long id, string title)
        {
            base.BT = new PlaylistRecord(id, title);
            this.items = new iPodPlaylistItems(this);
            this.state = QXH.Pending;
        }

        /// <summary>
        /// Copies the record through ND; the entry list starts empty and is not filled from the
        /// database here.
        /// </summary>
        public iPodPlaylist(UMG record)
        {
            this.ND(record);
            this.items = new iPodPlaylistItems(this);
        }

        /// <summary>
        /// Replaces the whole record object, so any values set on the previous record, such as
        /// Title, are lost.
        /// </summary>
        public void ND(UMG record)
        {
            base.BT = new PlaylistRecord(record);
        }

        public IDeviceTask AB(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            ITK tk = AF(completedHandler, asyncState);
            this.owner.NHB.AB(tk);
            return tk;
        }

        /// <summary>
        /// Marks state the same way as the entry's AF, with Added and Modified both adding
        /// Updating, and builds the operation without queuing it.
        /// </summary>
        public ITK AF(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            switch (base.FAB)
            {
                case IWH.Deleted:
                    this.state |= QXH.Deleting;
                    break;

                case IWH.Added:
                    this.state |= QXH.Updating;
                    break;

                case IWH.Modified:
                    this.state |= QXH.Updating;
                    break;
            }
            return new PlaylistSyncOperation(this, completedHandler, asyncState);
        }

        public IDeviceTask HB(IDataTarget source, Size size, SyncCompletedHandler completedHandler, object asyncState)
        {
            return null;
        }

        public long TB
        {
            get { return base.BT.I; }
        }

        object IObjectIdentifiable.TB
        {
            get { return base.BT.I; }
        }

        public string Title
        {
            get { return base.BT.qv; }
            set { base.BT.qv = value; }
        }

        public EYH Category
        {
            get { return EYH.Playlist; }
        }

        public iPodPlaylistItems HBB
        {
            get { return this.items; }
        }

        PCI LCI.HBB
        {
            get { return this.HBB; }
        }

        public BYH Kind
        {
            get { return base.BT.qz; }
        }

        public MCI UI
        {
            get { return base.BT.ra; }
        }

        public QXH OB
        {
            get { return this.state; }
        }

        internal iPodPlaylists IAB
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        public VMG NHB
        {
            get { return this.owner.NHB; }
        }

        /// <summary>
        /// True when bit 0 of the kind value is set.
        /// </summary>
        public bool IL
        {
            get { return (((int) base.BT.qz & 1) == 1); }
        }

        public byte[] GL
        {
            get { return base.BT.qx; }
        }

        public byte[] HL
        {
            get { return base.BT.qy; }
        }

        public DateTime RB
        {
            get { return base.BT.rb; }
        }

        public DateTime SB
        {
            get { return base.BT.rc; }
        }

        public object TS
        {
            get { return base.BT.Z; }
        }

        /// <summary>
        /// True when bit 0 of the attribute value ra is set.
        /// </summary>
        bool AYH.NHB
        {
            get { return (((int) base.BT.ra & 1) == 1); }
        }

        public int JL
        {
            get { return base.BT.qw; }
        }

        /// <summary>
        /// Bit 0x10 of ra.
        /// </summary>
        public bool OHB
        {
            get { return (((int) base.BT.ra & 0x10) == 0x10); }
        }

        /// <summary>
        /// Bit 0x20 of ra.
        /// </summary>
        public bool PHB
        {
            get { return (((int) base.BT.ra & 0x20) == 0x20); }
        }

        /// <summary>
        /// True when AB is positive; the record constructor fills AB from the database record's IB.
        /// </summary>
        public bool QHB
        {
            get { return base.BT.AB > 0L; }
        }

        HGK LCI.NHB
        {
            get { return this.owner.NHB; }
        }

        YUK ITimestampedItem.NHB
        {
            get { return this.owner.NHB; }
        }

        /// <summary>
        /// Applies a playlist's pending create, delete or update, including its changed entries,
        /// and reports through the item-level callback.
        /// </summary>
        private class PlaylistSyncOperation : MKG
        {
            private iPodPlaylist playlist;
            private SyncItemCompletedHandler completedHandler;
            private JHK action;

            public PlaylistSyncOperation(iPodPlaylist playlist, SyncItemCompletedHandler completed_callback, object user_object) :
                base(playlist, user_object, ATG.I)
            {
                if (playlist == null)
                {
                    throw new ArgumentNullException(MRG.I(82285));
                }
                this.playlist = playlist;
                this.completedHandler = completed_callback;
            }

            /// <summary>
            /// An Unchanged playlist completes immediately without database work.
            /// </summary>
            protected override void WC()
            {
                VMG database = this.playlist.NHB;
                switch (this.playlist.FAB)
                {
                    case IWH.Added:
                        this.CreatePlaylist(database, this);
                        this.action = JHK.Created;
                        return;

                    case IWH.Deleted:
                        this.DeletePlaylist(database, this);
                        this.action = JHK.Deleted;
                        return;

                    case IWH.Modified:
                        this.action = JHK.Modified;
                        this.UpdatePlaylist(database, this);
                        return;

                    case IWH.Unchanged:
                        base.OC();
                        break;
                }
            }

            /// <summary>
            /// Flags are cleared first. On success, a playlist that was Added looks up the ID that
            /// VB returns for its current TB and reloads that record, replacing its own if one is
            /// found. Entry changes are then accepted, AU runs and the handler is called.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                this.playlist.state &= ~(QXH.Pending | QXH.Updating | QXH.Deleting);
                if (base.SC == IHK.Success)
                {
                    if (this.playlist.FAB == IWH.Added)
                    {
                        VMG database = this.playlist.NHB;
                        long playlistId = 0L;
                        database.VB(this.playlist.TB, out playlistId);
                        UMG record = database.RB(playlistId);
                        if (record != null)
                        {
                            this.playlist.ND(record);
                        }
                    }
                    this.playlist.HBB.AcceptChanges();
                    this.playlist.AU();
                }
                if (this.completedHandler != null)
                {
                    this.completedHandler(this.playlist, new SyncItemCompletedEventArgs(base.Z, this.playlist, base.SC, 0, base.VF, this.action));
                }
                base.TC(e);
            }

            /// <summary>
            /// An existing record with this ID is reused; otherwise UB creates one and returns it
            /// through umg. If the operation has already completed, the record is found again
            /// through VB. Every entry is added with its own KKG sink, so those calls do not affect
            /// this operation's result.
            /// </summary>
            private void CreatePlaylist(VMG database, JKG sink)
            {
                UMG umg = database.RB(this.playlist.TB);
                if (umg == null)
                {
                    bool flag = database.UB(this.playlist.TB, this.playlist.Title, out umg, sink);
                }
                if (base.IsCompleted)
                {
                    long playlistId = 0L;
                    bool flag2 = database.VB(this.playlist.TB, out playlistId);
                    umg = database.RB(playlistId);
                }
                foreach (iPodPlaylistItem tpg in (IEnumerable<OCI>) this.playlist.HBB)
                {
                    bool flag3 = database.YB(umg.I, tpg.KL, new KKG());
                }
                this.playlist.ND(umg);
            }

            /// <summary>
            /// An ID of 0 completes the sink at once without a database call.
            /// </summary>
            private void DeletePlaylist(VMG database, JKG sink)
            {
                if (this.playlist.TB == 0L)
                {
                    sink.OC();
                }
                else
                {
                    database.WB(this.playlist.TB, sink);
                }
            }

            /// <summary>
            /// The child stream is sized for one rename step plus one step per changed entry; two
            /// changes give 3 steps. XB writes the title first. A Modified entry removes its old
            /// reference (JGB.Z) and adds the new one on the separate task sink with progress 20
            /// and 60, then closes its stream step with OC, as the default case does.
            /// </summary>
            private void UpdatePlaylist(VMG database, JKG sink)
            {
                KKG task = new KKG();
                iPodPlaylistItem[] changes = this.playlist.items.GetChanges();
                NKG stream = new NKG(sink, changes.Length + 1);
                bool flag = database.XB(this.playlist.TB, this.playlist.Title, stream);
                foreach (iPodPlaylistItem tpg in changes)
                {
                    switch (tpg.FAB)
                    {
                        case IWH.Added:
                            database.YB(this.playlist.TB, tpg.KL, stream);
                            break;

                        case IWH.Deleted:
                            database.ZB(this.playlist.TB, tpg.KL, stream);
                            break;

                        case IWH.Modified:
                            stream.JC(20);
                            bool flag2 = database.ZB(this.playlist.TB, tpg.JGB.Z, task);
                            stream.JC(60);
                            bool flag3 = database.YB(this.playlist.TB, tpg.KL, task);
                            stream.OC();
                            break;

                        default:
                            stream.OC();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// In the database-record constructor, EB chooses Smart or Normal for qz, and Z is reset to
        /// 0; qy and ra are not filled.
        /// </summary>
        public class PlaylistRecord : HTB
        {
            public long I;
            public long Z;
            public string qv;
            public int qw;
            public byte[] qx;
            public byte[] qy;
            public BYH qz;
            public MCI ra;
            public DateTime rb;
            public DateTime rc;
            public bool rd;
            public bool re;
            public long AB;

            public PlaylistRecord()
            {
            }

            public PlaylistRecord(long id, string title)
            {
                this.I = id;
                this.qv = title;
                this.qz = BYH.Normal;
                this.rb = DateTime.Now;
                this.rc = DateTime.Now;
            }

            public PlaylistRecord(UMG record)
            {
                this.I = record.I;
                this.Z = 0L;
                this.qv = record.Z;
                this.qz = record.EB ? BYH.Smart : BYH.Normal;
                this.qx = record.DB;
                this.rb = record.BB;
                this.rc = record.CB;
                this.qw = record.PlayOrder;
                this.rd = record.Shuffled;
                this.re = record.ShuffleItems;
                this.AB = record.IB;
            }
        }
    }

    /// <summary>
    /// Audio media module holding the device's categories. Loading sets syncState to Synchronizing;
    /// a failed checkpoint sets JustConnected, and a successful load or refresh sets Upgraded. Each
    /// successful load increments syncVersion.
    /// </summary>
    internal class CQG : BPG, ADI, NBI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, IFormatSupport
    {
        private KQG categories;
        internal static string[] SupportedFormats;
        private ZGK syncState;
        private int syncVersion;
        /// <summary>
        /// Starts at Version3 and is overwritten with the database's GC value whenever a load or
        /// refresh completes while the database is present.
        /// </summary>
        private AHK databaseVersion = AHK.Version3;

        /// <summary>
        /// Fills the five supported format strings once per type. GC returns this same array, so
        /// changing its contents affects every instance.
        /// </summary>
        static CQG()
        {
            string[] strArray = new string[5];
            strArray[0] = MRG.I(81256);
            strArray[1] = MRG.I(81263);
            strArray[2] = MRG.I(81270);
            strArray[3] = MRG.I(81277);
            strArray[4] = MRG.I(81284);
            SupportedFormats = strArray;
        }

        public CQG(DMG dmg) : base(dmg, ZALRELIN.Device.MediaType.Audio)
        {
            this.categories = new KQG(this);
        }

        /// <summary>
        /// The database is disposed after the base cleanup, and only on an explicit dispose.
        /// </summary>
        protected override void RS(bool disposing)
        {
            base.RS(disposing);
            if (disposing && (((APG) this).NHB != null))
            {
                ((APG) this).NHB.Dispose();
            }
        }

        /// <summary>
        /// Sets Synchronizing before the operation exists, hands the load operation to ps.VC.I and
        /// then calls its IB. Unlike AB, it does not go through the database queue.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler completedHandler, object asyncState)
        {
            this.syncState = ZGK.Synchronizing;
            LoadOperation operation = this.CreateLoadOperation(completedHandler, asyncState);
            bool flag1 = base.ps.VC.I(operation);
            bool flag = operation.IB();
            return operation;
        }

        private LoadOperation CreateLoadOperation(SyncCompletedHandler completedHandler, object asyncState)
        {
            return new LoadOperation(this, completedHandler, asyncState);
        }

        public IDeviceTask AB(SyncCompletedHandler completedHandler, object asyncState)
        {
            return this.AB(completedHandler, null, asyncState);
        }

        /// <summary>
        /// AF builds the group and the database queue runs it.
        /// </summary>
        public IDeviceTask AB(SyncCompletedHandler completedHandler, SyncItemCompletedHandler itemCompletedHandler, object asyncState)
        {
            ITK tk = AF(completedHandler, itemCompletedHandler, asyncState);
            ((APG) this).NHB.AB(tk);
            return tk;
        }

        /// <summary>
        /// Groups the operations of every changed category under one RUK that reports to
        /// completedHandler; with no changed categories the group is empty.
        /// </summary>
        private ITK AF(SyncCompletedHandler completedHandler, SyncItemCompletedHandler itemCompletedHandler, object asyncState)
        {
            RUK ruk = new RUK(completedHandler, asyncState);
            FQG[] changes = this.categories.GetChanges();
            int index = 0;
            while (index < changes.Length)
            {
                FQG localcategory = changes[index];
                ruk.VF(localcategory.AF(itemCompletedHandler, asyncState));
                index++;
            }
            return ruk;
        }

        /// <summary>
        /// Once Upgraded, only a refresh is queued. Otherwise a load and then a refresh are grouped
        /// in that order with null handlers and BUG.I state, so only the group reports to the
        /// caller.
        /// </summary>
        public IDeviceTask XB(SyncCompletedHandler completedHandler, object asyncState)
        {
            if (this.syncState == ZGK.Upgraded)
            {
                ITK cs = this.yz(completedHandler, asyncState);
                ((APG) this).NHB.AB(cs);
                return cs;
            }
            RUK ruk = new RUK(completedHandler, asyncState);
            ruk.VF(this.CreateLoadOperation(null, BUG.I));
            ruk.VF(this.yz(null, BUG.I));
            ((APG) this).NHB.AB(ruk);
            return ruk;
        }

        public ITK yz(SyncCompletedHandler completedHandler, object asyncState)
        {
            return new RefreshOperation(this, completedHandler, asyncState);
        }

        /// <summary>
        /// For local-only or library-only content, an Upgraded module returns TTK(true, ...)
        /// without touching the database, and any other state runs a load. Library plus local goes
        /// through XB, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public IDeviceTask YB(OBI content, SyncCompletedHandler completedHandler, object asyncState)
        {
            switch (content)
            {
                case OBI.LocalCategory:
                case OBI.MediaLibraryOnly:
                    if (this.SyncState == ZGK.Upgraded)
                    {
                        return new TTK(true, completedHandler, asyncState);
                    }
                    return this.Z(completedHandler, asyncState);

                case OBI.MediaLibraryPlusLocalCategory:
                    return this.XB(completedHandler, asyncState);
            }
            throw new ArgumentOutOfRangeException(MRG.I(81241));
        }

        public IDeviceTask ZB(OBI content, SyncCompletedHandler completedHandler, object asyncState)
        {
            return null;
        }

        public EDI MW
        {
            get { return this.categories; }
        }

        /// <summary>
        /// Sums entry counts of all non-playlist categories. A local category with 120 songs plus
        /// two playlists of 10 each gives 120.
        /// </summary>
        public int NM
        {
            get
            {
                int num = 0;
                foreach (FQG localcategory in this.categories)
                {
                    if (localcategory.Category != EYH.Playlist)
                    {
                        num += localcategory.HBB.Count;
                    }
                }
                return num;
            }
        }

        public DHK BB
        {
            get { return DHK.iPhone; }
        }

        public ZGK SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public AHK CB
        {
            get { return this.databaseVersion; }
        }

        public string[] GC
        {
            get { return SupportedFormats; }
        }

        /// <summary>
        /// Encoding parameters come from the device's screen size with audio media and default
        /// settings.
        /// </summary>
        public IEncodeParameters HC
        {
            get { return RQI.AB(base.ps.SC.ScreenSize, ZALRELIN.Device.MediaType.Audio, TUD.Default); }
        }

        public WXH IC
        {
            get { return (WXH.Video | WXH.Screen | WXH.Keypad | WXH.AudioOut); }
        }

        /// <summary>
        /// Rebuilds the category list from the device database: one local category of songs and one
        /// category for each user playlist.
        /// </summary>
        private class LoadOperation : MKG
        {
            private CQG owner;

            public LoadOperation(CQG owner, SyncCompletedHandler completedHandler, object asyncState) :
                base(owner, asyncState, completedHandler)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Categories are cleared before the database is opened, so a failed or stopped load
            /// leaves the list empty. A false open result makes the load call sinkChild.VF, set
            /// JustConnected and return, skipping the base.OC() call at the end.
            /// </summary>
            protected override void WC()
            {
                this.owner.syncState = ZGK.Synchronizing;
                VMG database = ((APG) this.owner).NHB;
                NKG sinkChild = new NKG(this, 2);
                try
                {
                    this.owner.categories.ListClear();
                    if (!((HMG) database).I(true, sinkChild))
                    {
                        sinkChild.VF();
                        this.owner.syncState = ZGK.JustConnected;
                        return;
                    }
                    SMG[] songs = this.CollectSongs(database);
                    // A true result from LKG.I at the 10, 50 and 80 checkpoints ends the load the
                    // same way as a failed open.
                    if (LKG.I(sinkChild, 10))
                    {
                        sinkChild.VF();
                        this.owner.syncState = ZGK.JustConnected;
                        return;
                    }
                    string title = BJN.I(MRG.I(82302), MRG.I(82335));
                    // The local category has ID 0 and may only add or remove items, so rename and
                    // delete requests on it fail in CategorySyncOperation.
                    FQG localcategory = new FQG(0L, title, EYH.Local, (QXH.CanAddItems | QXH.CanRemoveItems));
                    foreach (SMG song in songs)
                    {
                        // Only songs whose PB equals QMG.AB are placed in the local category.
                        if (song.PB == QMG.AB)
                        {
                            JQG link = new JQG(song);
                            localcategory.HBB.ListAdd(link);
                            link.AU();
                        }
                    }
                    this.owner.categories.ListAdd(localcategory);
                    localcategory.AU();
                    if (LKG.I(sinkChild, 50))
                    {
                        sinkChild.VF();
                        this.owner.syncState = ZGK.JustConnected;
                        return;
                    }
                    // Records whose FB is true are skipped. Each kept playlist gets its song IDs
                    // from SB and resolves each with IB; these links go through Add, while the
                    // local category uses ListAdd.
                    UMG[] userplaylists = database.QB();
                    int index = 0;
                    UMG record;
                    while (index < userplaylists.Length)
                    {
                        record = userplaylists[index];
                        if (!record.FB)
                        {
                            FQG category = new FQG(record);
                            long[] ids = database.SB(record.I, PMG.BB);
                            int index2 = 0;
                            while (index2 < ids.Length)
                            {
                                long id = ids[index2];
                                SMG song = database.IB(id);
                                JQG link = new JQG(song);
                                category.HBB.Add(link);
                                link.AU();
                                index2++;
                            }
                            this.owner.categories.ListAdd(category);
                            category.AU();
                        }
                        index++;
                    }
                    if (LKG.I(sinkChild, 80))
                    {
                        sinkChild.VF();
                        this.owner.syncState = ZGK.JustConnected;
                        return;
                    }
                    // Reached only when every checkpoint passed: the result is marked Success,
                    // syncVersion is incremented, the state becomes Upgraded and all category
                    // changes are accepted.
                    base.VF = IHK.Success;
                    this.owner.syncVersion++;
                    this.owner.syncState = ZGK.Upgraded;
                    this.owner.categories.AcceptChanges();
                }
                catch
                {
                    // Any exception marks the result as Error and then falls through to base.OC().
                    base.VF = IHK.Error;
                }
                base.OC();
            }

            /// <summary>
            /// Concatenates HB results for five song kinds in a fixed order (BB, FB, GB, CB, EB),
            /// skipping null or empty results.
            /// </summary>
            private SMG[] CollectSongs(VMG database)
            {
                List<SMG> source = new List<SMG>();
                SMG[] mbid = database.HB(PMG.BB);
                if (mbid != null)
                {
                    if (mbid.Length > 0)
                    {
                        source.AddRange(mbid);
                    }
                }
                SMG[] mbidArray2 = database.HB(PMG.FB);
                if (mbidArray2 != null)
                {
                    if (mbidArray2.Length > 0)
                    {
                        source.AddRange(mbidArray2);
                    }
                }
                SMG[] mbidArray3 = database.HB(PMG.GB);
                if (mbidArray3 != null)
                {
                    if (mbidArray3.Length > 0)
                    {
                        source.AddRange(mbidArray3);
                    }
                }
                SMG[] mbidArray4 = database.HB(PMG.CB);
                if (mbidArray4 != null)
                {
                    if (mbidArray4.Length > 0)
                    {
                        source.AddRange(mbidArray4);
                    }
                }
                SMG[] mbidArray5 = database.HB(PMG.EB);
                if ((mbidArray5 != null) && (mbidArray5.Length > 0))
                {
                    source.AddRange(mbidArray5);
                }
                return source.ToArray();
            }

            /// <summary>
            /// Records the database version before base completion handling runs.
            /// </summary>
            protected override void XC(SyncCompletedEventArgs e)
            {
                VMG database = ((APG) this.owner).NHB;
                if (database != null)
                {
                    this.owner.databaseVersion = database.GC;
                }
                base.XC(e);
            }

            private void AddUnique(string value, Dictionary<string, string> seen, WQG target)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    string name = null;
                    if (!seen.TryGetValue(value, out name))
                    {
                        seen.Add(value, value);
                        XQG dissonghyperlink = new XQG(0L, value);
                        target.I(dissonghyperlink);
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the song list and issues a KB call for each qualifying song. This operation's
        /// completion is tied to the first such call.
        /// </summary>
        private class RefreshOperation : MKG
        {
            private CQG owner;
            private DMG device;
            private SMG firstSong;

            public RefreshOperation(CQG category, SyncCompletedHandler completedHandler, object asyncState) :
                base(category, asyncState, completedHandler)
            {
                if (category == null)
                {
                    throw new ArgumentNullException(MRG.I(82356));
                }
                this.owner = category;
                this.device = category.ps;
            }

            /// <summary>
            /// Database work is bracketed by Z() and AB(), and the finally makes AB() run even if a
            /// call throws. The first song with PB equal to QMG.AB gets this operation as its sink,
            /// while later ones get KKG.VF. Progress rises by 100 / count per song: 4 songs report
            /// 0, 25, 50 and 75.
            /// </summary>
            protected override void WC()
            {
                this.owner.categories.ListClear();
                VMG database = ((APG) this.owner).NHB;
                this.firstSong = null;
                try
                {
                    database.Z();
                    SMG[] songs = database.HB(PMG.Z);
                    if (songs != null)
                    {
                        if (songs.Length > 0)
                        {
                            double num = 100.0 / ((double) songs.Length);
                            int num2 = 0;
                            int index = 0;
                            for (index = 0; index < songs.Length; index++)
                            {
                                if (songs[index].PB == QMG.AB)
                                {
                                    if (this.firstSong == null)
                                    {
                                        this.firstSong = songs[index];
                                        bool flag1 = database.KB(songs[index].TB, this);
                                    }
                                    else
                                    {
                                        bool flag2 = database.KB(songs[index].TB, KKG.VF);
                                    }
                                }
                                num2 = (int) (index * num);
                                if (num2 <= 100)
                                {
                                    base.JC(num2);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    database.AB();
                }
                // With no qualifying song, no KB call can complete the operation, so ZE is called
                // here.
                if (this.firstSong == null)
                {
                    base.ZE();
                }
            }

            /// <summary>
            /// Only a successful refresh sets Upgraded; the database version is recorded either
            /// way.
            /// </summary>
            protected override void XC(SyncCompletedEventArgs e)
            {
                if (base.SC == IHK.Success)
                {
                    this.owner.syncState = ZGK.Upgraded;
                }
                VMG database = ((APG) this.owner).NHB;
                if (database != null)
                {
                    this.owner.databaseVersion = database.GC;
                }
                base.XC(e);
            }
        }
    }

    /// <summary>
    /// A category, either the local song list or a playlist, holding a link list LQG. Its record
    /// DQG keeps the ID and title, and list events may flag it as changed.
    /// </summary>
    internal class FQG : GTB<FQG.DQG>, CDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private KQG owner;
        private LQG items;
        private EYH category;
        private QXH state;

        /// <summary>
        /// Sets the ID, title, category and capability flags directly, then subscribes to the
        /// list's change event.
        /// </summary>
        public FQG(long id, string title, EYH category, QXH flags)
        {
            base.BT.I = id;
            base.BT.ry = title;
            this.category = category;
            this.state = flags;
            this.items = new LQG(this);
            this.items.OHB += new MWH(this.OnItemsChanged);
        }

        /// <summary>
        /// The list must exist before ND runs. ND forces the Playlist category and full
        /// capabilities.
        /// </summary>
        public FQG(UMG record)
        {
            this.items = new LQG(this);
            this.ND(record);
            this.items.OHB += new MWH(this.OnItemsChanged);
        }

        /// <summary>
        /// Same rule as the playlist entry list: Reject, Accept or Delete on the list calls BAB
        /// only while this category is Unchanged.
        /// </summary>
        private void OnItemsChanged(object sender, NWH e)
        {
            switch (e.I)
            {
                case JWH.Reject:
                case JWH.Accept:
                case JWH.Delete:
                    if (base.FAB == IWH.Unchanged)
                    {
                        base.BAB();
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies ID and title, then overwrites category with Playlist and state with the full
        /// capability set. Any Pending flag is dropped, including after the create step in
        /// CategorySyncOperation.
        /// </summary>
        internal void ND(UMG record)
        {
            base.BT.I = record.I;
            base.BT.ry = record.Z;
            this.category = EYH.Playlist;
            this.state = QXH.CanDelete | QXH.CanRename | QXH.CanAddItems | QXH.CanRemoveItems | QXH.CanReorder;
        }

        /// <summary>
        /// Sets or clears only the Pending bit.
        /// </summary>
        void CYH.NHB(bool pending)
        {
            if (pending)
            {
                this.state |= QXH.Pending;
            }
            else
            {
                this.state &= ~QXH.Pending;
            }
        }

        /// <summary>
        /// The database is reached through the owning module, so IAB must be set first.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            ITK tk = this.AF(completedHandler, asyncState);
            ((APG) this.NHB).NHB.AB(tk);
            return tk;
        }

        /// <summary>
        /// For Added, the category operation runs before its changed links so the category exists
        /// first. For Deleted or Modified, the links run first and the category last. Other
        /// statuses return null, and the group itself has no completion handler.
        /// </summary>
        internal ITK AF(SyncItemCompletedHandler completedHandler, object asyncState)
        {
            RUK ruk = new RUK(null, asyncState);
            switch (base.FAB)
            {
                case IWH.Added:
                    ruk.VF(new CategorySyncOperation(this, completedHandler, asyncState));
                    foreach (JQG exyid in this.HBB.GetChanges())
                    {
                        ruk.VF(exyid.AF(completedHandler, asyncState));
                    }
                    break;

                case IWH.Deleted:
                case IWH.Modified:
                    foreach (JQG exyid2 in this.HBB.GetChanges())
                    {
                        ruk.VF(exyid2.AF(completedHandler, asyncState));
                    }
                    ruk.VF(new CategorySyncOperation(this, completedHandler, asyncState));
                    break;

                default:
                    return null;
            }
            return ruk;
        }

        object IObjectIdentifiable.TB
        {
            get { return base.BT.I; }
        }

        public long TB
        {
            get { return base.BT.I; }
        }

        public string Title
        {
            get { return base.BT.ry; }
            set
            {
                // The new title is stored only when OTG.I accepts it against the current one.
                if (OTG.I(value, base.BT.ry))
                {
                    base.BT.ry = value;
                }
            }
        }

        /// <summary>
        /// The ID as a decimal string.
        /// </summary>
        public string LB
        {
            get { return this.TB.ToString(); }
        }

        public EYH Category
        {
            get { return this.category; }
        }

        public BYH Kind
        {
            get { return BYH.Normal; }
        }

        bool AYH.NHB
        {
            get { return ((this.state & QXH.Pending) == QXH.Pending); }
        }

        public QXH OB
        {
            get { return this.state; }
        }

        public LQG HBB
        {
            get { return this.items; }
        }

        DDI CDI.HBB
        {
            get { return this.items; }
        }

        /// <summary>
        /// The module reached through the owning collection, which must be set.
        /// </summary>
        public CQG NHB
        {
            get { return this.owner.NHB; }
        }

        public KQG IAB
        {
            get { return this.owner; }
            internal set { this.owner = value; }
        }

        /// <summary>
        /// Creates, deletes or renames one category on the device, checking the capability flags
        /// first.
        /// </summary>
        private class CategorySyncOperation : MKG
        {
            private FQG owner;
            private SyncItemCompletedHandler completedHandler;
            private JHK action;

            public CategorySyncOperation(FQG category, SyncItemCompletedHandler completedDelegate, object asyncState) :
                base(category, asyncState, ATG.I)
            {
                if (category == null)
                {
                    throw new ArgumentNullException(MRG.I(82538));
                }
                this.owner = category;
                this.completedHandler = completedDelegate;
            }

            /// <summary>
            /// Opens the database bracket before work starts; VC closes it afterwards, matching the
            /// bracket in RefreshOperation.
            /// </summary>
            protected override void UC(EventArgs e)
            {
                base.UC(e);
                ((APG) this.owner.NHB).NHB.Z();
            }

            protected override void VC(EventArgs e)
            {
                base.VC(e);
                ((APG) this.owner.NHB).NHB.AB();
            }

            protected override void WC()
            {
                VMG database = ((APG) this.owner.NHB).NHB;
                switch (this.owner.FAB)
                {
                    case IWH.Added:
                    {
                        UMG record;
                        // The record returned by UB replaces the local ID and title through ND.
                        bool flag5 = database.UB(this.owner.TB, this.owner.Title, out record, this);
                        this.owner.ND(record);
                        this.action = JHK.Created;
                        break;
                    }
                    case IWH.Deleted:
                        // ID 0 completes at once. Without CanDelete, such as on the local category
                        // from a load, the operation fails with an error message instead of
                        // calling the database.
                        if (this.owner.TB == 0L)
                        {
                            base.OC();
                        }
                        else if ((this.owner.state & QXH.CanDelete) == QXH.CanDelete)
                        {
                            bool flag2 = database.WB(this.owner.TB, this);
                        }
                        else
                        {
                            base.SC = IHK.Error;
                            base.VF = MRG.I(82440);
                            base.OC();
                        }
                        this.action = JHK.Deleted;
                        break;

                    case IWH.Modified:
                        // A rename goes to the database only with CanRename and a title that
                        // differs from the accepted one. Otherwise an unchanged title succeeds
                        // without work, and a changed title without CanRename fails; renaming the
                        // local category fails this way.
                        if ((this.owner.state & QXH.CanRename) == QXH.CanRename)
                        {
                            if (!string.Equals(this.owner.JGB.ry, this.owner.Title))
                            {
                                bool flag = database.XB(this.owner.TB, this.owner.Title, this);
                                break;
                            }
                        }
                        if (string.Equals(this.owner.JGB.ry, this.owner.Title))
                        {
                            base.SC = IHK.Success;
                        }
                        else
                        {
                            base.SC = IHK.Error;
                            base.VF = MRG.I(82489);
                        }
                        base.OC();
                        break;
                }
            }

            protected override void TC(EventArgs e)
            {
                // AU runs only on success. The handler receives AsyncState, whereas the other
                // operations here pass base.Z.
                if (base.SC == IHK.Success)
                {
                    this.owner.AU();
                }
                if (this.completedHandler != null)
                {
                    this.completedHandler(this.owner, new SyncItemCompletedEventArgs(base.AsyncState, this.owner, base.SC, 0, base.VF, this.action));
                }
                base.TC(e);
            }
        }

        /// <summary>
        /// ID and title record. EB copies both from a database record but, unlike the category's
        /// ND, does not change category or flags.
        /// </summary>
        public class DQG : HTB
        {
            public long I;
            public string ry;

            public DQG()
            {
            }

            public void EB(UMG record)
            {
                this.I = record.I;
                this.ry = record.Z;
            }
        }
    }
}
