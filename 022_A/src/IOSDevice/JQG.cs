/*
 * Represents one media item on a device. A GQG snapshot (BT) is built from the device's SMG
 * record, and most interface properties read straight from it. A QXH flag set tracks whether the
 * item is new or syncing. Device work runs through nested commands: HQG adds, updates or deletes
 * the item inside a device batch, and on completion clears New and Syncing and reloads the record
 * after an add. IQG reads the item's data into a target. All commands reach the device through
 * host, so IAB must be set before syncing.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device;

namespace IOSDevice
{
    internal class JQG : GTB<JQG.GQG>, BDI, 
        IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable, IPictureDimensions
    {
        /// <summary>
        /// The owning FQG. NHB goes through it, so any device call throws NullReferenceException
        /// while it is null.
        /// </summary>
        FQG host;
        HQG artworkCommand;
        /// <summary>
        /// New is added by the path-based constructor and cleared by ND, NHB and HQG.TC. Syncing is
        /// set by GB and cleared in HQG.TC.
        /// </summary>
        QXH flags = QXH.Readable | QXH.Writable | QXH.Removable | QXH.Renamable | QXH.Movable;

        /// <summary>
        /// Wraps a record that already exists on the device, so the New flag is not set.
        /// </summary>
        public JQG(SMG record) 
        {
            BT = new GQG(record);
        }

        /// <summary>
        /// Builds an item for a newly created device id. For path "x/song.mp3" this gives Title
        /// "song", Name "song.mp3" and Extension ".mp3", which keeps the dot that the record
        /// constructor trims. No SMG is attached yet, so tag fields read empty until ND loads one.
        /// </summary>
        public JQG(long deviceID, string path, MediaCategoryType category, DateTime dtAdded)
        {
            BT.Id = deviceID;
            BT.Title = Path.GetFileNameWithoutExtension(path);
            BT.Name = Path.GetFileName(path);
            BT.Extension = Path.GetExtension(path);
            BT.Path = path;
            BT.DateAdded = dtAdded;
            BT.Category = category;
            flags |= QXH.New;
        }

        /// <summary>
        /// Called after a device add succeeds. It replaces the whole snapshot with the device's
        /// record and marks the item as existing.
        /// </summary>
        internal void ND(SMG record) 
        {
            BT = new GQG(record);

            flags &= ~QXH.New;
        }

        #region IVirtualMediaItem Members
        public void NHB()
        {
            flags &= ~QXH.New;
        }

        /// <summary>
        /// The command from AF is queued only if it is not the pending artwork command. GB already
        /// queued that one, so queuing it here would run it twice.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler syncItemCompletedHandler, object userState)
        {
            ITK command = AF(syncItemCompletedHandler, userState);
            if ((object)command != artworkCommand)
            {
                ((APG)NHB).NHB.AB(command);
            }
            return command;
        }

        /// <summary>
        /// While an artwork write is pending, this returns that same command and only replaces its
        /// item-completed handler; the userState passed here is dropped. Otherwise it creates an
        /// HQG with no image.
        /// </summary>
        internal ITK AF(SyncItemCompletedHandler syncItemCompletedHandler, object userState)
        {
            if ((flags & QXH.Syncing) == QXH.Syncing)
            {
                artworkCommand.VF = syncItemCompletedHandler;
                return artworkCommand;
            }

            HQG hqG = new HQG(this, syncItemCompletedHandler, userState);
            return hqG;
        }
        #endregion

        #region IStorageItem Members

        /// <summary>
        /// Only one artwork write can be pending per item; a second call returns null until HQG.TC
        /// clears Syncing. The command is kept in artworkCommand so AF and AB can recognise it.
        /// </summary>
        public IDeviceTask GB(IDataSource bitmapImage, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            if ((flags & QXH.Syncing) == QXH.Syncing)
            {
                return null;
            }

            flags |= QXH.Syncing;

            artworkCommand = new HQG(this, bitmapImage, syncCompletedHandler, userState);
            ((APG)NHB).NHB.AB((ITK)artworkCommand);
            return artworkCommand;
        }

        /// <summary>
        /// Registers the read task with the device through I, then calls IB on the task itself.
        /// QQG.Z uses the same two-step pattern.
        /// </summary>
        public IDeviceTask HB(IDataTarget file, Size size, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            IQG iqg = new IQG(this, file, syncCompletedHandler, userState);
            bool queued = ((APG)NHB).NHB.I((GGK)iqg);
            iqg.IB();
            return iqg;
        }

        public IDeviceTask IB(IDataSource bitmapImage, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Delegates to BNG.IF, passing the item's device path LB.
        /// </summary>
        public IDeviceTask FB(IDataTarget file, SyncCompletedHandler syncCompletedHandler, object userState)
        {
            return BNG.IF(NHB.PS.VC.TB, LB, file, syncCompletedHandler, userState);
        }

        /// <summary>
        /// Opens the stream through the device's RC object, keyed by the item's path.
        /// </summary>
        public Stream EB(ZIL file, FileOptions fileOptions)
        {
            return NHB.PS.RC.EB(LB, file, fileOptions);
        }
        #endregion

        public void OHB()
        {
            base.GF();
        }

        #region Record fields

        /// <summary>
        /// Looks the field up in the record's RDB dictionary. It returns an empty string when there
        /// is no record or the key is absent, so callers never get null from here.
        /// </summary>
        protected string GetField(RRF field)
        {
            if (BT.sm != null)
            {
                string s;
                if (BT.sm.RDB.TryGetValue(field, out s))
                {
                    return s;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Has no effect when no record is attached, so tag edits on an item made by the path
        /// constructor are not kept.
        /// </summary>
        protected void SetField(RRF field, string s)
        {
            if (BT.sm != null)
            {
                BT.sm.RDB[field] = s;
            }
        }
        #endregion

        #region IDataItem Members

        /// <summary>
        /// Returns the same Id as TB, boxed as an object for the identity interface.
        /// </summary>
        object IObjectIdentifiable.TB
        {
            get
            {
                return BT.Id;
            }
        }
        public long TB
        {
            get
            {
                return BT.Id;
            }
        }

        public string Title
        {
            get
            {
                return BT.Title;
            }
            set
            {
                BT.Title = value;
            }
        }

        public string KB
        {
            get
            {
                return BT.Name;
            }
        }

        public string MB
        {
            get
            {
                return BT.Extension;
            }
        }

        public string LB
        {
            get
            {
                return BT.Path;
            }
        }
        public long QB
        {
            get
            {
                return BT.Size;
            }
        }

        public DateTime RB
        {
            get
            {
                return BT.DateAdded;
            }
        }

        public DateTime SB
        {
            get
            {
                return BT.LastUpdate;
            }
        }

        public double PM
        {
            get
            {
                return BT.Duration;
            }
        }

        public Size QM
        {
            get
            {
                return BT.Resolution;
            }
        }

        public PXH JB
        {
            get
            {
                return BT.Format;
            }
        }

        public MediaType PB
        {
            get
            {
                return BT.Type;
            }
        }

        public QXH OB
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string NB
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region IAudioWMItem
        public string SM
        {
            get
            {
                return GetField(RRF.Artist);
            }
            set
            {
                SetField(RRF.Artist, value);
            }
        }
        #endregion

        #region  IVideoWMItem

        public string TM
        {
            get
            {
                return GetField(RRF.Album);
            }
            set
            {
                SetField(RRF.Album, value);
            }
        }
        public string UM
        {
            get
            {
                return GetField(RRF.Genre);
            }
            set
            {
                SetField(RRF.Genre, value);
            }
        }
        #endregion

        #region IPodVideo Members

        /// <summary>
        /// Reads the record directly, with no empty fallback like GetField, so it needs an attached
        /// record.
        /// </summary>
        public int WM
        {
            get
            {
                return BT.sm.WM;
            }
            set
            {
                BT.sm.WM = value;
            }
        }

        #endregion

        #region IMediaItem implementation

        public MediaCategoryType RM
        {
            get
            {
                return BT.Category;
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the Host.
        /// </summary>
        public FQG IAB
        {
            get
            {
                return host;
            }
            internal set
            {
                host = value;
            }
        }

        /// <summary>
        /// Gets the Device.
        /// </summary>
        public CQG NHB
        {
            // Every command uses this to get the device; it goes through host.
            get
            {
                return host.NHB;
            }
        }

        #region GQG class
        /// <summary>
        /// Flat snapshot of a record. Duration is held in seconds, while the record stores
        /// milliseconds.
        /// </summary>
        public class GQG : HTB
        {
            public long Id;
            public string Title;
            public string Name;
            public string Extension;
            public string Path;
            public long Size;
            public DateTime DateAdded;
            public DateTime LastUpdate;
            public double Duration;
            public Size Resolution;

            public PXH Format;

            internal SMG sm;
            public MediaType Type = (MediaType)2;

            public MediaCategoryType Category = (MediaCategoryType)2;

            public GQG() { }
            /// <summary>
            /// Copies the record's fields and keeps a reference to the record in sm for tag access.
            /// For example, PM 2500 becomes Duration 2.5, and Extension "mp3" is stored without its
            /// dot. Category is mapped through IPG.OHB.
            /// </summary>
            public GQG(SMG record)
            {
                Id = record.TB;
                Title = record.BE;
                Path = record.LB;
                Name = System.IO.Path.GetFileName(Path);
                Extension = System.IO.Path.GetExtension(Path).TrimStart('.');

                Size = record.FK;
                Duration = (double)record.PM / 1000;
                Resolution = record.QM;
                Format = PXH.Original;
                DateAdded = record.RB;
                sm = record;

                Category = IPG.OHB(record.RM);
            }

            /// <summary>
            /// Builds a new SMG from id, path, size, duration, resolution and date only; title and
            /// the tag dictionary are not carried over. Duration 2.5 becomes 2500 ms, truncated
            /// toward zero.
            /// </summary>
            public SMG EB(IWH action)
            {
                SMG record = new SMG();
                record.TB = Id;
                record.LB = Path;
                record.FK = Size;
                record.PM = (long)(Duration * 1000);
                record.QM = Resolution;
                record.RB = DateAdded;
                return record;
            }
        }
        #endregion

        #region HQG
        public class HQG : MKG
        {
            JQG track;
            IDataSource bitmapImage;
            SyncItemCompletedHandler siCompletedHandler;
            JHK state;

            /// <summary>
            /// Artwork form. Both arguments must be non-null, and the completion handler goes to
            /// the base class.
            /// </summary>
            public HQG(JQG track, IDataSource bitmapImage, SyncCompletedHandler syncCompletedHandler, object userState)
                : base(track, userState, syncCompletedHandler)
            {
                if (track == null || bitmapImage == null)
                {
                    throw new ArgumentNullException();
                }

                this.track = track;
                this.bitmapImage = bitmapImage;
            }
            /// <summary>
            /// Item-only form. The base gets just userState; the item handler is kept here and
            /// called from TC.
            /// </summary>
            public HQG(JQG track, SyncItemCompletedHandler siCompletedHandler, object userState)
                : base(userState)
            {
                if (track == null)
                {
                    throw new ArgumentNullException(MRG.I(1021));
                }
                this.track = track;
                this.siCompletedHandler = siCompletedHandler;
            }

            /// <summary>
            /// The result starts as Succeeded and is changed only when an update or delete call
            /// fails. The work runs between the batch calls Z and AB. Add passes bitmapImage, which
            /// is null for commands built by AF.
            /// </summary>
            protected override void WC()
            {
                base.SC = IHK.Succeeded;
                VMG mf = ((APG)track.NHB).NHB;

                // Z opens a batch on the device that AB closes.
                mf.Z();
                switch (track.FAB)
                {
                    case IWH.Add:
                        bool add = mf.OB(track.TB, track.Title, track.KB, track.LB, bitmapImage, IPG.NHB(track.RM), this);
                        break;
                    case IWH.Update:
                        // An id of 0 means the item has no device entry. The device call is
                        // skipped, but state is still set.
                        if (track.TB != 0)
                        {
                            bool modify = mf.KB(track.TB, this);
                            if (!modify)
                            {
                                base.VF = MRG.I(81777);
                                base.VF = IHK.Failed;
                            }
                        }
                        state = JHK.Updated;
                        break;
                    case IWH.Delete:
                        if (track.TB != 0)
                        {
                            // Delete sends a record rebuilt by GQG.EB rather than the live sm.
                            bool remove = mf.JB(track.BT.EB(track.FAB), this);
                            if (!remove)
                            {
                                base.VF = MRG.I(81777);
                                base.VF = IHK.Failed;
                            }
                        }
                        state = JHK.Removed;
                        break;
                    default:
                        // Actions other than Add, Update and Delete call OC directly.
                        OC();
                        break;
                }
                mf.AB();
            }

            private VMG GetDevice()
            {
                VMG device = ((APG)track.IAB.NHB).NHB;
                return device;
            }

            /// <summary>
            /// Clears New and Syncing whatever the outcome, so a failed artwork write can be
            /// retried. After a successful Add it asks PB for the id the device assigned and
            /// reloads that record via ND; if IB finds none, the old snapshot stays. The item
            /// handler gets state, which Add never sets, before base completion runs.
            /// </summary>
            protected override void TC(EventArgs e)
            {
                track.flags &= ~(QXH.New | QXH.Syncing);
                if (base.SC == IHK.Succeeded)
                {
                    if (track.FAB == IWH.Add)
                    {
                        VMG mf = GetDevice();

                        long trackId;
                        mf.PB(track.TB, IPG.NHB(track.RM), out trackId);
                        SMG sm = mf.IB(trackId);
                        if (sm != null)
                        {
                            track.ND(sm);
                        }

                    }
                    track.AU();
                }

                if (siCompletedHandler != null)
                {
                    siCompletedHandler(this, new SyncItemCompletedEventArgs(AsyncState, track, base.VF, 0, base.VF, state));
                }
                base.TC(e);
            }

            /// <summary>
            /// Lets AF swap the handler on a pending artwork command.
            /// </summary>
            public SyncItemCompletedHandler VF
            {
                get
                {
                    return siCompletedHandler;
                }
                set
                {
                    siCompletedHandler = value;
                }
            }
        }
        #endregion

        #region IQG
        /// <summary>
        /// Reads the item's data into the target through the device's LB call, passing int.MaxValue
        /// for both bounds.
        /// </summary>
        class IQG : MKG
        {
            JQG track;
            IDataTarget file;
            public IQG(JQG track, IDataTarget file, SyncCompletedHandler syncCompletedHandler, object userState)
                : base(track, userState, syncCompletedHandler)
            {
                if (track == null || file == null)
                {
                    throw new ArgumentNullException();
                }

                this.track = track;
                this.file = file;
            }

            protected override void WC()
            {
                bool result = ((APG)track.NHB).NHB.LB(track.TB, file, int.MaxValue, int.MaxValue, this);
            }
        }
        #endregion
    }
}
