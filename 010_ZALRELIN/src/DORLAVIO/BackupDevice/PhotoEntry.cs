/*
 * Wraps a KFB photo record, held in BT, as an item of the backup ZCB. One constructor adopts a
 * record that already exists. The other passes the path to the Media base constructor and then
 * writes the id, media type and the two timestamps into the record. ND copies the base fields and
 * then the photo metadata from any value that KLB.I turns into an IAlbumPhoto. Nearly every
 * interface member is an explicit implementation that forwards to the inherited Media member of
 * the same name, so the real behaviour lives in the base class.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Drawing;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	using Utilities;

	/// <summary>
	/// Object for Backup
	/// </summary>
	class PhotoEntry : Media<KFB>, IAlbumPhoto, IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable
	{
		#region Fields
		/// <summary>
		/// The owning backup; ZQ reads its file manager through this field.
		/// </summary>
		private ZCB _backup;
		#endregion
        
        #region Constructors

		/// <summary>
		/// Wraps a record that was read from the backup; apart from the owner, it sets only BT.
		/// </summary>
		public PhotoEntry(ZCB backup, KFB item)
		{
			_backup = backup;
			BT = item;
		}

        /// <summary>
        /// Used for new photos: base(xpath) records the path first, and the later lines write into
        /// the record that BT returns after that base construction.
        /// </summary>
        public PhotoEntry(ZCB backup, long id, string xpath, MediaType type, DateTime addedTime, DateTime modifiedTime)
            : base(xpath)
        {
            _backup = backup;
            BT.Id = id;
            PB = type;
            RB = addedTime;
            SB = modifiedTime;
        }

        #endregion

		public override FileManager ZQ
		{
			get
			{
				// The chain is walked again on every get, so the value follows whatever the backup
				// holds at that moment.
				return _backup.IGB.PS.RC;
			}
		}

        public override void ND(object value)
        {
            // The base copy always runs. Orientation, coordinates and resolution are overwritten
            // only when KLB.I gives an IAlbumPhoto; otherwise they keep their current values.
            base.ND(value);
            IAlbumPhoto item = KLB.I(value);
            if (item != null)
            {
                BT.Orientation = item.XN;
                BT.Latitude = item.YN;
                BT.Longitude = item.ZN;
                BT.Resolution = item.QM;
            }
        }

        #region Image object

        #region IMetadata
        
        /// <summary>
        /// Read-only here; orientation changes only through ND.
        /// </summary>
        public PhotoOrientation XN
        {
            get
            {
                return BT.Orientation;
            }
        }

        /// <summary>
        /// Identifier of the item in the database
        /// </summary>
        public object TB
        {
            get { return BT.Id; }
        }

        /// <summary>
        /// Latitude, longitude and resolution read and write the record directly, so these setters
        /// and ND change the same fields.
        /// </summary>
        public double YN
        {
            get
            {
                return BT.Latitude;
            }
            set
            {
                BT.Latitude = value;
            }
        }
        public double ZN
        {
            get
            {
                return BT.Longitude;
            }
            set
            {
                BT.Longitude = value;
            }
        }
        public Size QM
        {
            get
            {
                return BT.Resolution;
            }
            set
            {
                BT.Resolution = value;
            }

        }
        #endregion

        /// <summary>
        /// Category of the item
        /// </summary>
        MediaCategoryType ICategorizedMedia.RM
        {
            get { return RM; }
        }

        /// <summary>
        /// The IMediaCache members return the inherited values. Explicit implementation makes them
        /// reachable only through the interface type.
        /// </summary>
        string IMediaCache.KB
        {
            get { return KB; }
        }
        string IMediaCache.LB
        {
            get { return LB; }
        }
        string IMediaCache.MB
        {
            get { return MB; }
        }
        string IMediaCache.NB
        {
            get { return NB; }
        }

        /// <summary>
        /// Additional device properties
        /// </summary>
        PXH IMediaCache.JB
        {
            get { return JB; }
        }

        /// <summary>
        /// Item format
        /// </summary>
        QXH IMediaCache.OB
        {
            get { return OB; }
        }

        /// <summary>
        /// open stream
        /// </summary>
        System.IO.Stream IMediaCache.EB(ZIL file, System.IO.FileOptions opts)
        {
            // base. forces the inherited Media method, so this explicit implementation does not
            // call itself.
            return base.EB(file, opts);
        }

        IDeviceTask IMediaCache.FB(IDataTarget file, SyncCompletedHandler complite, object parameters)
        {
            return base.FB(file, complite, parameters);
        }

        IDeviceTask IMediaCache.GB(IDataSource xpath, SyncCompletedHandler complite, object parameters)
        {
            return base.GB(xpath, complite, parameters);
        }

        #endregion

        #region Music

        /// <summary>
        /// Type and size come from the inherited PB and QB; the second constructor sets PB.
        /// </summary>
        MediaType IMediaTypeAndSize.PB
        {
            get
            {
                return PB;
            }
        }
        long IMediaTypeAndSize.QB
        {
            get
            {
                return QB;
            }
        }

        #endregion

        #region Playlists
        /// <summary>
        /// IEditableTitle and IRecordTitle share the MI field, so the playlist title and the read-only title always
        /// match.
        /// </summary>
        string IEditableTitle.Title
        {
            get { return MI; }
            set { MI = value; }
        }
        string IRecordTitle.Title
        {
            get { return MI; }
        }
        #endregion

        #region Tasks
        /// <summary>
        /// These return the added and modified times that the second constructor stores through RB
        /// and SB.
        /// </summary>
        DateTime ITimestampedItem.RB
        {
            get { return RB; }
        }
        DateTime ITimestampedItem.SB
        {
            get { return SB; }
        }
        #endregion

        /// <summary>
        /// Hands the sync to the inherited AB and returns its task unchanged.
        /// </summary>
        IDeviceTask ISyncItem.AB(SyncItemCompletedHandler complite, object parametr)
        {
            return AB(complite, parametr);
        }

        #region Appointments
        /// <summary>
        /// Both thumbnail members pass their arguments straight to the inherited HB and IB.
        /// </summary>
        IDeviceTask IThumbnailSource.HB(IDataTarget file, Size min, SyncCompletedHandler complete, object parameters)
        {
            return HB(file, min, complete, parameters);
        }
        IDeviceTask IThumbnailSource.IB(IDataSource file, SyncCompletedHandler complite, object parameters)
        {
            return IB(file, complite, parameters);
        }
        #endregion
    }
}
