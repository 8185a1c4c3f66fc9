/*
 * Presents one file on local disk as a device media item. DDC keeps all of its state in a nested
 * CDC record held in BT, and its properties read or write fields of that record. The record is
 * filled once from the file's path and its file-system info. Reading works through FB, which wraps
 * the path in an OSK for XRK.I, and through EB, which opens the file directly; the other sync
 * operations throw NotSupportedException.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using Multimedia.Device.MTP;
    using Multimedia.Device.MTP.DataTypes;
    using System;
    using System.Drawing;
    using System.IO;
    using ZALRELIN = Multimedia;

    internal class DDC : GTB<DDC.CDC>, IDI, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable
    {
        private QXH origin;
        private BDC parent;

        /// <summary>
        /// The int id is widened to long in the record, and the record reads the file's info at
        /// once, so the path must name an existing file.
        /// </summary>
        public DDC(String path, int id)
        {
            this.BT = new CDC(path, id);
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask GB(IDataSource item, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask HB(IDataTarget target, Size size, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask IB(IDataSource item, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the task from the stored path, the target, the callback and its state, then calls
        /// IB on it before returning it.
        /// </summary>
        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            ITK task = XRK.I(new OSK(this.LB), target, completed, state);
            task.IB();
            return task;
        }

        /// <summary>
        /// Ignores both arguments and opens the stored path read-only with FileMode.Open, which
        /// throws if the file is missing; the caller owns and must close the stream.
        /// </summary>
        public Stream EB(ZIL item, FileOptions options)
        {
            return File.Open(this.LB, FileMode.Open, FileAccess.Read);
        }

        public double PM => this.BT.ju;

        public String NB => this.BT.CB;

        public String SM
        {
            get => this.BT.EB;
            set => this.BT.EB = value;
        }

        public String TM
        {
            get => this.BT.DB;
            set => this.BT.DB = value;
        }

        public String UM
        {
            get => this.BT.FB;
            set => this.BT.FB = value;
        }

        public int WM
        {
            get => this.BT.kb;
            set => this.BT.kb = value;
        }

        public String Title
        {
            get => this.BT.jt;
            set => this.BT.jt = value;
        }

        public String KB => this.BT.Z;

        public String LB => this.BT.BB;

        public String MB => this.BT.AB;

        public long QB => this.BT.jv;

        public DateTime RB => this.BT.jz;

        public DateTime SB => this.BT.ka;

        public PXH JB => this.BT.jw;

        public ZALRELIN.Device.MediaType PB => this.BT.jx;

        public QXH OB => this.origin;

        public ZALRELIN.Device.MediaCategoryType RM => this.BT.jy;

        public long TB => this.BT.I;

        object IObjectIdentifiable.TB => this.BT.I;

        /// <summary>
        /// Reads through the parent, so IAB must be set first; until then the field is null and the
        /// access throws.
        /// </summary>
        public ADC NHB => this.parent.NHB;

        public BDC IAB
        {
            get => this.parent;
            internal set => this.parent = value;
        }

        /// <summary>
        /// The parameterless constructor leaves every field at its default: CB is empty, jw is
        /// File, and jx and jy are Unknown.
        /// </summary>
        public class CDC : HTB
        {
            public long I;
            public String jt;
            public String Z;
            public String AB;
            public String BB;
            public double ju;
            public long jv;
            public DateTime jz;
            public DateTime ka;
            public String DB;
            public String EB;
            public String FB;
            public int kb;
            public String CB = String.Empty;
            public PXH jw = PXH.File;
            public ZALRELIN.Device.MediaType jx = ZALRELIN.Device.MediaType.Unknown;
            public ZALRELIN.Device.MediaCategoryType jy = ZALRELIN.Device.MediaCategoryType.Unknown;

            public CDC()
            {
            }

            /// <summary>
            /// For a path ending in song.mp3, jt becomes song, Z becomes song.mp3 and AB becomes
            /// mp3 once TrimStart drops the dot. FileInfo.Length throws FileNotFoundException when
            /// the file does not exist.
            /// </summary>
            public CDC(String path, long id)
            {
                this.I = id;
                this.jt = Path.GetFileNameWithoutExtension(path);
                this.BB = path;
                this.Z = Path.GetFileName(path);
                this.AB = Path.GetExtension(path).TrimStart('.');
                FileInfo info = new FileInfo(path);
                this.jv = info.Length;
                this.jz = info.CreationTime;
                this.ka = info.LastWriteTime;
            }
        }
    }
}
