/*
 * Represents one song for device sync. Its metadata lives in SQG, which is built either from a
 * local file path or from a device database record (SMG), and the properties expose it through the
 * media interfaces. Delete, update and add work, and reading to a target, run as MKG tasks (TQG,
 * UQG) that are handed to the database object reached through the parent's NHB. State flags mark a
 * song as New or Adding. GB sets Adding and TQG's completion clears it, so a second add during a
 * pending one returns null, and AF hands back the pending add task.
 */
using System;
using System.Drawing;
using System.IO;
using Syromex.Multimedia.Player.WsMediaInfo;
using TagLib;
using ZALRELIN.VirtualFS;
using ZALRELIN.Device;

namespace A
{
    internal class VQG : GTB<VQG.SQG>, IDI,
        IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable
    {
        #region SQG
        /// <summary>
        /// Field record behind each VQG; most VQG properties read or write these fields directly.
        /// </summary>
        public class SQG : HTB
        {
            public long I;
            public string ti;
            public string CB = String.Empty;
            public string Z;
            public string AB;
            public string BB;
            public double tj;
            public PXH tl = PXH.Statistical;
            public long tk;
            public DateTime to;
            public DateTime tp;
            public MediaType tm = MediaType.Song;
            public string DB;
            public string tq;
            public string FB;
            public int tr;
            public MediaCategoryType tn = MediaCategoryType.Song;

            /// <summary>
            /// Build an empty SQG object.
            /// </summary>
            public SQG()
            {
            }

            /// <summary>
            /// Copies a device record. The file name and extension come from the LB path with the
            /// dot trimmed, so a/b/song.mp3 gives song.mp3 and mp3.
            /// </summary>
            public SQG(SMG song)
            {
                this.I = song.TB;
                this.ti = song.BE;
                this.BB = song.LB;
                this.Z = Path.GetFileName(this.BB);
                this.AB = Path.GetExtension(this.BB).TrimStart('.');
                // PM is divided by 1000, so 245000 becomes 245.0; EB multiplies by 1000 on the way
                // back.
                this.tj = song.PM / 1000.0;
                this.tk = song.FK;
                this.to = song.RB;
                this.tp = song.SB;
                this.DB = song.TM;
                this.tq = song.SM;
                this.FB = song.UM;
                this.tr = song.WM;

                // The source record is kept so EB can write edits back into that same object.
                this.ts = song;

                // The category is derived from the record's RM value through IPG.OHB.
                this.tn = IPG.OHB(song.RM);
            }

            private SMG ts;
            /// <summary>
            /// Writes the current fields back onto the record passed to the constructor and returns
            /// that same object. It requires an instance built from an SMG, because the
            /// parameterless constructor leaves ts unset.
            /// </summary>
            public SMG EB(IWH action)
            {
                ts.BE = this.ti;
                ts.LB = BB;
                // Duration goes back to milliseconds truncated to int, so 245.0 gives 245000; the
                // size is narrowed from long to int.
                ts.PM = (int)(tj * 1000d);
                ts.FK = (int)tk;
                // RB is set to the current local time, not copied from the to field.
                ts.RB = DateTime.Now;
                ts.BE = ti;
                // A null artist, genre or composer leaves the record's existing value unchanged,
                // while the year is always copied.
                if (DB != null)
                {
                    ts.TM = DB;
                }
                if (tq != null)
                {
                    ts.SM = tq;
                }
                if (FB != null)
                {
                    ts.UM = FB;
                }
                ts.WM = this.tr;
                return ts;
            }
        }
        #endregion

        private QXH state;
        private RQG parent;
        private TQG addTask;

        public VQG()
        {
            this.BT = new SQG();
        }

        /// <summary>
        /// Builds a song that is not stored yet from a local file. Unlike the SMG constructor, this
        /// keeps the dot in the extension (.mp3), and the id stays 0 until ND(long) sets it.
        /// </summary>
        public VQG(string path, ZALRELIN.Device.MediaCategoryType category)
        {
            this.BT = new SQG();
            this.BT.ti = Path.GetFileNameWithoutExtension(path);
            this.BT.Z = Path.GetFileName(path);
            this.BT.AB = Path.GetExtension(path);
            this.BT.tn = category;
            this.BT.BB = path;
            // New marks a song with no device record yet; TQG's completion clears it.
            this.state = QXH.New;
        }

        public VQG(SMG song)
        {
            ND(song);
        }

        public void ND(SMG song)
        {
            this.BT = new SQG(song);
        }

        /// <summary>
        /// Sets the database id after the song is stored. TQG checks for a nonzero TB to decide
        /// whether delete and update touch the database.
        /// </summary>
        public void ND(long id)
        {
            BT.I = id;
        }

        /// <summary>
        /// Gets a task from AF and passes it to the database object's AB. While an add is pending,
        /// this returns the existing add task.
        /// </summary>
        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler completed, object userState)
        {
            ITK task = AF(completed, userState);
            ((APG)NHB).NHB.AB(task);
            return task;
        }

        internal ITK AF(ZALRELIN.Device.SyncItemCompletedHandler completed, object userState)
        {
            // While an add is running, the existing add task is reused and only its item callback
            // is replaced, so no second task is created and the new caller receives the add's
            // result.
            if ((this.state & QXH.Adding) == QXH.Adding)
            {
                addTask.VF = completed;
                return addTask;
            }
            VQG.TQG tQG = new VQG.TQG(this, completed, userState);
            return tQG;
        }

        public IDeviceTask GB(IDataSource source, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            // A second add during a pending one returns null instead of a task.
            if (((this.state & QXH.Adding) == QXH.Adding))
            {
                return null;
            }
            // The size is taken from the source before the transfer; the cast requires the source
            // to be a KJL.
            BT.tk = ((KJL)source).GAB;
            // Adding is set before the task is queued, and TQG.TC clears it whether or not the add
            // succeeds.
            this.state |= QXH.Adding;
            addTask = new VQG.TQG(this, source, completed, userState);
            ((APG)NHB).NHB.AB(addTask);
            return addTask;
        }

        public IDeviceTask HB(IDataTarget target, Size size, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            VQG.UQG uQG = new VQG.UQG(this, target, completed, userState);
            bool queued = ((APG)NHB).NHB.I(uQG);
            bool started = uQG.IB();
            return uQG;
        }

        public IDeviceTask IB(IDataSource source, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            // Delegates to BNG.IF with NHB.PS.VC.TB and the song's LB path.
            return BNG.IF(NHB.PS.VC.TB, this.LB, target, completed, userState);
        }

        public Stream EB(ZIL mode, FileOptions options)
        {
            return NHB.PS.RC.EB(this.LB, mode, options);
        }

        #region Property

        /// <summary>
        /// Song's duration.
        /// </summary>
        public double PM
        {
            get { return this.BT.tj; }
        }

        /// <summary>
        /// Song's album name.
        /// </summary>
        public string NB
        {
            get { return this.BT.CB; }
        }

        /// <summary>
        /// Song's genre.
        /// </summary>
        public string SM
        {
            get { return this.BT.tq; }
            set { this.BT.tq = value; }
        }

        /// <summary>
        /// Song's artist.
        /// </summary>
        public string TM
        {
            get { return this.BT.DB; }
            set { this.BT.DB = value; }
        }

        /// <summary>
        /// Song's composer.
        /// </summary>
        public string UM
        {
            get { return this.BT.FB; }
            set { this.BT.FB = value; }
        }

        /// <summary>
        /// Song's year.
        /// </summary>
        public int WM
        {
            get { return this.BT.tr; }
            set { this.BT.tr = value; }
        }

        /// <summary>
        /// Song's title.
        /// </summary>
        public string Title
        {
            get { return this.BT.ti; }
            set { this.BT.ti = value; }
        }

        /// <summary>
        /// Song's file name.
        /// </summary>
        public string KB
        {
            get { return this.BT.Z; }
        }

        /// <summary>
        /// Song's local path on pc.
        /// </summary>
        public string LB
        {
            get { return this.BT.BB; }
        }

        /// <summary>
        /// File extension.
        /// </summary>
        public string MB
        {
            get { return this.BT.AB; }
        }

        /// <summary>
        /// File size.
        /// </summary>
        public long QB
        {
            get { return this.BT.tk; }
        }

        /// <summary>
        /// FileTime.
        /// </summary>
        public DateTime RB
        {
            get { return this.BT.to; }
        }

        /// <summary>
        /// ModifyTime.
        /// </summary>
        public DateTime SB
        {
            get { return this.BT.tp; }
        }

        /// <summary>
        /// File location.
        /// </summary>
        public PXH JB
        {
            get { return this.BT.tl; }
        }

        /// <summary>
        /// Song type
        /// </summary>
        public ZALRELIN.Device.MediaType PB
        {
            get { return this.BT.tm; }
        }

        public QXH OB
        {
            get
            {
                return this.state;
            }
        }

        public ZALRELIN.Device.MediaCategoryType RM
        {
            get
            {
                return BT.tn;
            }
        }

        public long TB
        {
            get
            {
                return BT.I;
            }
        }

        object IObjectIdentifiable.TB
        {
            get { return BT.I; }
        }

        /// <summary>
        /// Reads through parent, so IAB must be set before NHB or any task that uses it is
        /// accessed.
        /// </summary>
        public QQG NHB
        {
            get
            {
                return parent.NHB;
            }
        }

        public RQG IAB
        {
            get
            {
                return parent;
            }
            internal set
            {
                parent = value;
            }
        }
        #endregion

        IDeviceTask IObjectIdentifiable.NHB(string path, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Database task for one song. The action in song.FAB chooses delete, update or add, and
        /// the add form also carries the data source.
        /// </summary>
        private class TQG : MKG
        {
            private VQG song;
            private IDataSource source;
            private ZALRELIN.Device.SyncItemCompletedHandler itemCompleted;
            private JHK changeKind;

            public TQG(VQG song, IDataSource source, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
                : base(song, userState, completed)
            {
                this.song = song;
                this.source = source;
            }

            /// <summary>
            /// Item form created by AF. It has no sync-completed handler and reports through
            /// itemCompleted instead.
            /// </summary>
            public TQG(VQG song, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object userState)
                : base(song, userState, null)
            {
                if ((object)song == null)
                {
                    throw new ArgumentNullException("song");
                }
                this.song = song;
                this.itemCompleted = itemCompleted;
            }

            protected override void WC()
            {
                VMG database = this.GetDatabase();
                switch (this.song.FAB)
                {
                    case IWH.I:
                        // A song that was never stored has TB 0, so delete and update skip the
                        // database and only set changeKind.
                        if (this.song.TB != 0)
                        {
                            if (!database.KB(this.song.TB, this))
                            {
                                base.VF = "Delete song failed!";
                                base.VF = IHK.I;
                            }
                        }
                        this.changeKind = JHK.I;
                        break;

                    case IWH.Z:
                        if (this.song.TB != 0)
                        {
                            if (!database.JB(this.song.BT.EB(this.song.FAB), this))
                            {
                                base.VF = "Delete song failed!";
                                base.VF = IHK.I;
                            }
                            // An update of a stored song sets changeKind before returning.
                            this.changeKind = JHK.Z;
                            return;
                        }
                        this.changeKind = JHK.Z;
                        break;

                    case IWH.AB:
                        {
                            // Add passes the id, title, file name, local path, source and a
                            // category value from IPG.NHB to the database in one call.
                            database.OB(this.song.TB, this.song.Title, this.song.KB, this.song.LB, this.source, IPG.NHB(this.song.RM), this);
                        }
                        break;

                    // Any other action does no work and completes the task at once through OC.
                    default:
                        base.OC();
                        break;
                }
            }

            private VMG GetDatabase()
            {
                VMG vMG = ((APG)this.song.NHB).NHB;
                return vMG;
            }

            protected override void TC(System.EventArgs e)
            {
                // New and Adding are cleared on every outcome, so a failed add can be retried
                // through GB.
                this.song.state &= ~(QXH.New | QXH.Adding);
                if (base.SC == IHK.Z)
                {
                    // After a successful add, the number returned by PB is loaded with IB, and if
                    // a record comes back, ND rebuilds BT from it, replacing the fields built
                    // locally.
                    if (this.song.FAB == IWH.AB)
                    {
                        VMG vMG = this.GetDatabase();
                        vMG.PB(this.song.TB, PMG.AB, out long num);
                        SMG found = vMG.IB(num);
                        if (found != null)
                        {
                            this.song.ND(found);
                        }
                    }
                    // AU runs only when the task succeeded.
                    this.song.AU();
                }
                // The item callback fires on both success and failure, before the base completion
                // logic in base.TC.
                if (this.itemCompleted != null)
                {
                    this.itemCompleted(this, new ZALRELIN.Device.SyncItemCompletedEventArgs(base.AsyncState, this.song, base.VF, 0, base.VF, this.changeKind));
                }
                base.TC(e);
            }

            /// <summary>
            /// Settable so that AF can redirect a pending add's result to a later caller.
            /// </summary>
            public ZALRELIN.Device.SyncItemCompletedHandler VF
            {
                get
                {
                    return this.itemCompleted;
                }
                set
                {
                    this.itemCompleted = value;
                }
            }
        }

        /// <summary>
        /// Task that passes the song's TB and the target to the database object's LB, with
        /// int.MaxValue for both numeric arguments.
        /// </summary>
        private class UQG : MKG
        {
            private VQG song;
            private IDataTarget target;

            public UQG(VQG song, IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
                : base(song, userState, completed)
            {
                if ((object)song == null || (object)target == null)
                {
                    throw new ArgumentNullException();
                }
                this.song = song;
                this.target = target;
            }

            protected override void WC()
            {
                ((APG)this.song.NHB).NHB.LB(this.song.TB, this.target, int.MaxValue, int.MaxValue, this);
            }
        }
    }
}
