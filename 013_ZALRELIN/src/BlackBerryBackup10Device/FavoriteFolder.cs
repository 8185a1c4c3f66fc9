/*
 * Wraps a FolderRecord as a favorite album held by a PhotoManager and exposes it through the
 * album, identity, title and thumbnail interfaces. One constructor adopts a record loaded from
 * storage and narrows the capability flags by the record's type. The other builds a new record,
 * takes its cookie from the manager and flags the album Unsaved. Membership lives in a
 * FavoriteItems list created with this folder as parent, and that list calls back into the folder
 * when items change. Thumbnail requests go to the cover photo that the manager finds by CoverId.
 */
using System;
using System.Drawing;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

using BlackBerryBackup10Device.GKB;

using BlackBerryBackupDevice;
using BlackBerryBackupDevice.GKB;
using BlackBerryBackupDevice.YJB;

namespace BlackBerryBackup10Device
{
    /// <summary>
    /// Represents an album on the BlackBerry device. 
    /// </summary>
    internal class FavoriteFolder : GTB<FavoriteFolder.FolderRecord>, IFavoriteAlbum, AYH, IEditableTitle, IRecordTitle, ECI, IObjectIdentifiable, IDeviceItem, ISyncItem, IThumbnailSource
    {
        /// <summary>
        /// Manager that owns this album. Thumbnails look up the cover photo through it, and the
        /// second constructor takes the new cookie from it.
        /// </summary>
        private PhotoManager mPackage;

        /// <summary>
        /// Member list. Both constructors create it with this folder as parent, so it is never null
        /// after construction.
        /// </summary>
        private FavoriteItems mJoins;

        /// <summary>
        /// Capability flags reported through OB. The record constructor may reduce them to
        /// Removable, and the new-album constructor adds Unsaved.
        /// </summary>
        private QXH mState
            = QXH.Readable
            | QXH.Writable
            | QXH.Browsable
            | QXH.Appendable
            | QXH.Removable
            ;

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="aPackage">The package holding this album.</param>
        /// <param name="aId">The unique identifier of this album.</param>
        /// <param name="aData">The data for this album.</param>
        public FavoriteFolder(PhotoManager aPackage, Guid aId, FolderRecord aData)
            : base(aData)
        {
            mPackage = aPackage;
            mJoins = new FavoriteItems(this);

            BT.Id = aId;

            // Snapshot taken before the switch, so that an Unsaved bit already present survives
            // the reset done in the default branch.
            QXH initialState = mState;
            switch (aData.Type)
            {
                case GCI.Pictures:
                case GCI.Music:
                case GCI.Videos:
                case GCI.Documents:
                    mState |= QXH.Readable
                        | QXH.Writable
                        | QXH.Browsable
                        | QXH.Appendable
                        | QXH.Removable;

                    break;
                // Any, and any type not listed above, leaves the album only removable: it can't be
                // read, written, browsed or appended to.
                case GCI.Any:
                default:
                    mState = QXH.Removable;
                    break;
            }

            if ((initialState & QXH.Unsaved) == QXH.Unsaved)
            {
                mState |= QXH.Unsaved;
            }

        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="aPackage">The package holding this album.</param>
        /// <param name="aId">The unique identifier of this album.</param>
        /// <param name="aType">The type of this album.</param>
        /// <param name="aTitle">The title for this album.</param>
        public FavoriteFolder(PhotoManager aPackage, Guid aId, GCI aType, string aTitle)
        {
            mState = QXH.Readable
                | QXH.Writable
                | QXH.Browsable
                | QXH.Appendable
                | QXH.Removable
                ;

            mPackage = aPackage;

            // The cookie comes from the manager's NHB call. The Unsaved bit that follows marks the
            // album as newly built rather than loaded from a record.
            BT.Cookie = mPackage.NHB();
            mState |= QXH.Unsaved;

            // Id is the caller's value and is what PU returns. UniqueId is freshly generated and
            // is what TB and NHB return, so the two identifiers are not interchangeable.
            BT.Id = aId;
            BT.UniqueId = Guid.NewGuid();
            BT.Title = aTitle;

            BT.Type = aType;

            mJoins = new FavoriteItems(this);
        }

        /// <summary>
        /// Returns null; no sync task is created for an album.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public IDeviceTask HB(IDataTarget aThumbnailSize, Size aResizeSize, SyncCompletedHandler aComplete, object aUserState)
        {
            // Looks up the cover by CoverId in the manager. When it is found, the photo's own HB
            // does the work with the same arguments; otherwise a TTK built with false and the
            // caller's handler and state is returned rather than null.
            Photo cover = IGB.OD(OHB);
            if (cover != null)
            {
                return cover.HB(aThumbnailSize, aResizeSize, aComplete, aUserState);
            }
            return new TTK(false, aComplete, aUserState);
        }

        /// <summary>
        /// Unsupported.
        /// </summary>
        public IDeviceTask IB(IDataSource aFolder, SyncCompletedHandler aComplete, object aUserState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This is required for adding items to a zip file.
        /// </summary>
        object IObjectIdentifiable.TB { get { return BT.UniqueId; } }

        public int Cookie { get { return BT.Cookie; } }

        public Guid NHB { get { return BT.UniqueId; } }

        object IFavoriteAlbum.PU { get { return BT.Id; } }

        public Guid PU { get { return BT.Id; } }

        object IFavoriteAlbum.RU
        {
            get { return OHB; }
            // Unboxes to Guid, so a value of another type throws InvalidCastException and null
            // throws NullReferenceException.
            set { OHB = (Guid)value; }
        }

        public Guid OHB
        {
            get { return BT.CoverId; }
            set { BT.CoverId = value; }
        }

        public string Title
        {
            get { return BT.Title; }
            set { BT.Title = value; }
        }

        /// <summary>
        /// Always Albums here, whatever the record's own Category field holds.
        /// </summary>
        public EYH Category { get { return EYH.Albums; } }

        public BYH Kind { get { return default(BYH); } }

        public GCI QU { get { return BT.Type; } }

        ICI IFavoriteAlbum.HBB { get { return mJoins; } }
        public FavoriteItems HBB { get { return mJoins; } }

        public QXH OB { get { return mState; } }

        public PhotoManager IGB { get { return mPackage; } }

        /// <summary>
        /// Stored fields of the album. Category defaults to Pictures and Enabled to true, and the
        /// Guids stay Guid.Empty until set.
        /// </summary>
        public class FolderRecord : HTB
        {
            public int Cookie;
            public Guid UniqueId;
            public Guid Id;
            public string Title;
            public GCI Type;
            public Guid CoverId;
            public bool Enabled;
            public EYH Category;

            public FolderRecord()
            {
                Category = EYH.Pictures;
                Enabled = true;
            }
        }
    }
}
