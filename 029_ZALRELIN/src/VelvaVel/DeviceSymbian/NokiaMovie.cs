/*
 * Wraps one video file found on the device as a media item. The constructor fills a MovieRecord
 * from the file info, and the properties read that record. Transfer and stream calls hand the
 * record's full path, LB, to the owning NokiaFileManager. Thumbnail requests complete at once
 * through a TTK, while IB, AB and NHB throw NotSupportedException. Audio and detail properties
 * return fixed empty values, and their setters discard input.
 */
using System;
using System.IO;
using System.Drawing;

namespace VelvaVel.DeviceSymbian
{
    #region Video media

    internal class NokiaMovie : GTB<NokiaMovie.MovieRecord>, IDI, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable
    {
        /// <summary>
        /// Parent store.
        /// </summary>
        private NokiaFileManager store;

        /// <summary>
        /// Construct instance of media that exists on the store.
        /// </summary>
        /// <param name="store"></param>
        /// <param name="info"></param>
        public NokiaMovie(NokiaFileManager store, ABI info)
        {
            this.store = store;

            this.BT.EB(info);
        }

        #region IMedia Members

        /// <summary>
        /// GB and FB pass the full path, the callback and the state to the store's WJ and IF. The
        /// returned task comes from the store.
        /// </summary>
        public IDeviceTask GB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return this.store.WJ(LB, target, completed, state);
        }

        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return this.store.IF(LB, target, completed, state);
        }

        public IDeviceTask HB(IDataTarget target, Size size, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // No thumbnail is produced; a TTK built with false is returned with the caller's
            // callback and state.
            return new TTK(false, completed, state);
        }

        public IDeviceTask IB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        public Stream EB(ZIL access, FileOptions options)
        {
            return this.store.EB(LB, access, options);
        }

        public string Title
        {
            get { return BT.eg; }
            // Only the record's eg changes here.
            set { BT.eg = value; }
        }

        public string KB
        {
            get { return BT.Z; }
        }

        public string MB
        {
            get { return BT.AB; }
        }

        public string LB
        {
            get { return BT.BB; }
        }

        public long QB
        {
            get { return BT.eh; }
        }

        public DateTime RB
        {
            get { return BT.ei; }
        }

        public DateTime SB
        {
            get { return BT.ej; }
        }

        public PXH JB
        {
            get { return BT.ek; }
        }

        public ZALRELIN.Device.MediaType PB
        {
            get { return BT.el; }
        }

        public QXH OB
        {
            get { return QXH.Local; }
        }

        #endregion

        #region IMediaVideo Members

        public ZALRELIN.Device.MediaCategoryType RM
        {
            get { return ZALRELIN.Device.MediaCategoryType.Video; }
        }

        #endregion

        #region IWhatever Members

        public object TB
        {
            // Returns BT.I, which MovieRecord.EB sets to 0.
            get { return BT.I; }
        }

        #endregion

        #region IMediaAudio Members
        public double PM
        {
            get { return 0; }
        }
        #endregion

        #region IMediaDetails Members
        public string NB
        {
            get { return string.Empty; }
        }
        public string SM
        {
            get { return string.Empty; }
            set { }
        }

        public string TM
        {
            get { return string.Empty; }
            set { }
        }

        public string UM
        {
            get { return string.Empty; }
            set { }
        }
        #endregion

        #region IMediaPhoto Members

        public int WM
        {
            get { return 0; }
            set { }
        }

        #endregion

        #region IVXI Members

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask NHB(string name, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        public class MovieRecord : HTB
        {
            public int I;
            public string eg;
            public string Z;
            public string AB;
            public string BB;
            public long eh;
            public DateTime ei;
            public DateTime ej;
            public PXH ek;
            public ZALRELIN.Device.MediaType el;

            /// <summary>
            /// These defaults hold until EB runs. EB recomputes ek but never sets el, so the media
            /// type stays Default.
            /// </summary>
            public MovieRecord()
            {
                ek = PXH.SystemRom;
                el = ZALRELIN.Device.MediaType.Default;
            }

            /// <summary>
            /// Splits the file info into record fields. For info.I "Clip01.3gp", the title becomes
            /// "Clip01" and the extension "3gp" with its dot removed. info.Z is the full path later
            /// used as LB, and info.AB is the size.
            /// </summary>
            public void EB(ABI info)
            {
                this.I = 0;
                eg = Path.GetFileNameWithoutExtension(info.I);
                Z = info.I;
                AB = Path.GetExtension(info.I).TrimStart('.');
                BB = info.Z;
                eh = info.AB;
                ei = info.DB;
                // Both timestamps take info.DB, so created and modified are always equal for a
                // movie.
                ej = info.DB;
                // A full path containing ":\System\", such as "C:\System\Apps\a.mp4", marks the
                // item SystemRom; any other path is Local. Contains is case-sensitive, so
                // ":\system\" gives Local.
                ek = info.Z.Contains(@":\System\") ? PXH.SystemRom : PXH.Local;
            }
        }
    }

    #endregion
}
