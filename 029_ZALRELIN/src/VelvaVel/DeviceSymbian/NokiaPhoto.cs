/*
 * Represents one picture file on the device inside a photo folder. The constructor stores the
 * parent folder and the file manager and fills a PhotoRecord from the file info. The properties
 * read that record, and transfers and streams pass the full path, LB, to the NokiaFileManager. The
 * numeric id TB starts at 0 and is set by NokiaPhotoList when the photo is added;
 * IObjectIdentifiable exposes the same value as an object. Size, orientation and thumbnail members
 * return fixed values, and AB and IB throw NotSupportedException.
 */
using System;
using System.IO;
using System.Drawing;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaPhoto : GTB<NokiaPhoto.PhotoRecord>, IAlbumPhoto, IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
    {
        /// <summary>
        /// Parent folder.
        /// </summary>
        QDI folder;

        /// <summary>
        /// Parent store.
        /// </summary>
        NokiaFileManager store;

        /// <summary>
        /// Construct instance of picture that exists on the store.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="store"></param>
        /// <param name="info"></param>
        public NokiaPhoto(QDI folder, NokiaFileManager store, ABI info)
        {
            this.folder = folder;
            this.store = store;

            BT.EB(info);
        }

        #region IWXX Members

        /// <summary>
        /// FB goes to the store's IF and GB to WJ, both with the full path and the caller's
        /// callback and state.
        /// </summary>
        public IDeviceTask FB(IDataTarget target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return store.IF(LB, target, completed, state);
        }

        public IDeviceTask GB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            return store.WJ(LB, target, completed, state);
        }

        public IDeviceTask HB(IDataTarget target, Size size, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            // Returns a TTK built with false instead of producing a thumbnail.
            return new TTK(false, completed, state);
        }

        public IDeviceTask IB(IDataSource target, ZALRELIN.Device.SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Returns the folder given at construction; in NokiaPhotoManager's walk this is the folder
        /// chosen for the file's directory.
        /// </summary>
        public QDI NHB
        {
            get
            {
                return folder;
            }
        }

        public string Title
        {
            get { return BT.ex; }
            // Only the record's ex changes here.
            set { BT.ex = value; }
        }

        public string KB
        {
            get { return BT.Z; }
        }

        public string MB
        {
            get { return BT.AB; }
        }

        public string NB
        {
            get { return string.Empty; }
        }

        public string LB
        {
            get { return BT.BB; }
        }

        public long QB
        {
            get { return BT.ey; }
        }

        public DateTime RB
        {
            get { return BT.ez; }
        }

        public DateTime SB
        {
            get { return BT.fa; }
        }

        public PXH JB
        {
            get { return BT.fb; }
        }

        public QXH OB
        {
            get { return QXH.Local; }
        }

        public ZALRELIN.Device.MediaType PB
        {
            get { return BT.fc; }
        }

        #region IMediaPhoto Members

        public ZALRELIN.Device.MediaCategoryType RM
        {
            get { return ZALRELIN.Device.MediaCategoryType.Picture; }
        }

        #endregion

        #region IWhatever Members

        /// <summary>
        /// Settable so that NokiaPhotoList can number photos 1, 2, 3 and so on, in the order they
        /// are added.
        /// </summary>
        public int TB
        {
            get { return BT.I; }
            set { BT.I = value; }
        }

        /// <summary>
        /// Boxes the same int, so NokiaPhotoList.OD can match it by value.
        /// </summary>
        object IObjectIdentifiable.TB
        {
            get { return BT.I; }
        }

        #endregion

        #region IMediaPhoto Members

        /// <summary>
        /// YN and ZN map to fe and fd. PhotoRecord.EB sets neither, so both read 0 until they are
        /// assigned.
        /// </summary>
        public double YN
        {
            get { return BT.fe; }
            set { BT.fe = value; }
        }

        public double ZN
        {
            get { return BT.fd; }
            set { BT.fd = value; }
        }

        /// <summary>
        /// No dimensions are read from the file; the size is always Size.Empty and the orientation
        /// Rotate0.
        /// </summary>
        public Size QM
        {
            get { return Size.Empty; }
        }

        public ZALRELIN.Device.PhotoOrientation XN
        {
            get { return ZALRELIN.Device.PhotoOrientation.Rotate0; }
        }

        #endregion

        #region IVXI Members

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object state)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IMediaContent Members

        public Stream EB(ZIL access, FileOptions options)
        {
            // Opens the file through the store by its full path, with the caller's access mode and
            // options.
            return store.EB(LB, access, options);
        }

        #endregion

        public class PhotoRecord : HTB
        {
            public int I;
            public string ex;
            public string Z;
            public string AB;
            public string BB;
            public long ey;
            public DateTime ez;
            public DateTime fa;
            public PXH fb;
            public ZALRELIN.Device.MediaType fc;
            public double fd;
            public double fe;

            /// <summary>
            /// fb starts as SystemRom until EB recomputes it. fc stays Photo, since EB does not
            /// touch it.
            /// </summary>
            public PhotoRecord()
            {
                fb = PXH.SystemRom;
                fc = ZALRELIN.Device.MediaType.Photo;
            }

            /// <summary>
            /// Splits the file info into record fields. With info.I "Img_0001.jpg", the title
            /// becomes "Img_0001" and the extension "jpg". info.Z is the full path later used as
            /// LB, and both dates take info.DB.
            /// </summary>
            public void EB(ABI info)
            {
                this.I = 0;
                ex = Path.GetFileNameWithoutExtension(info.I);
                Z = info.I;
                AB = Path.GetExtension(info.I).TrimStart('.');
                BB = info.Z;
                ey = info.AB;
                ez = info.DB;
                fa = info.DB;
                // The test is case-sensitive: a full path containing ":\System\" is SystemRom, and
                // anything else is Local.
                fb = info.Z.Contains(@":\System\") ? PXH.SystemRom : PXH.Local;
            }
        }
    }
}
