/*
 * Models the photo folders of a PhotoManager, their photo lists and the photos themselves, each
 * backed by a record object. A PhotoFolder subscribes to its PhotoList's change event and calls
 * BAB when items are added, removed or reset while it is Synced. The PhotoList in turn notifies
 * the manager's MW object after every change. A photo is built in one of three ways: from a path,
 * which marks it Unsaved and takes a new cookie from the manager; from a stored record, which may
 * fill in the file length from disk; or from a PhotoInfo. File content is read from the path held
 * in FilePath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;

using BlackBerryBackupDevice;
using BlackBerryBackupDevice.GKB;

namespace BlackBerryBackup10Device
{
    /// <summary>
    /// Represents an album on the BlackBerry device.
    /// </summary>
    internal class PhotoFolder : GTB<PhotoFolder.FolderRecord>, QDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, ECI, IThumbnailSource
    {
        private PhotoManager mPackage;

        private PhotoList mJoins;

        /// <summary>
        /// Capability flags reported through OB. The record constructor replaces them with a set
        /// that depends on Category.
        /// </summary>
        private QXH mState
            = QXH.Readable
            | QXH.Writable
            | QXH.Browsable
            | QXH.Appendable
            | QXH.Removable
            ;

        /// <summary>
        /// New-folder path. aCookie, aTitle and aType go into a fresh record whose UniqueId is a
        /// new Guid and whose IsCameraRoll is false.
        /// </summary>
        internal PhotoFolder(PhotoManager aPackage, int aCookie, Guid aId, string aTitle, EYH aType)
        {
            mPackage = aPackage;
            // The list exists before the handler is hooked up. Both constructors hook it, so
            // membership changes always reach OnJoinsChanged.
            mJoins = new PhotoList(this);

            mState = QXH.Readable
                | QXH.Writable
                | QXH.Browsable
                | QXH.Appendable
                | QXH.Removable
                ;

            ((FTB)mJoins).OHB += new MWH(OnJoinsChanged);

            BT = new PhotoFolder.FolderRecord(aCookie, Guid.NewGuid(), aTitle, aType, false);
        }

        internal PhotoFolder(PhotoManager aPackage, PhotoFolder.FolderRecord aData) : base(aData)
        {
            mPackage = aPackage;
            mJoins = new PhotoList(this);
            ((FTB)mJoins).OHB += new MWH(OnJoinsChanged);

            // Loaded folders start with no flags. Videos folders become only browsable, Pictures
            // folders browsable and appendable, and any other category gets nothing, so no loaded
            // folder is readable, writable or removable.
            mState = 0;
            switch (aData.Category)
            {
                case EYH.Videos:
                    mState |= QXH.Browsable;
                    break;
                case EYH.Pictures:
                    mState |= QXH.Browsable
                        | QXH.Appendable;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Add, Remove and Reset call BAB only while FAB is Synced; other actions are ignored.
        /// </summary>
        private void OnJoinsChanged(object aSender, NWH aEventArgs)
        {
            JWH action = aEventArgs.I;
            switch (action)
            {
                case JWH.Reset:
                case JWH.Remove:
                case JWH.Add:
                    if (FAB == IWH.Synced)
                    {
                        BAB();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces only the cookie in the record.
        /// </summary>
        internal void ND(int aCookie)
        {
            BT.Cookie = aCookie;
        }

        /// <summary>
        /// Unsupported.
        /// </summary>
        public IDeviceTask AB(SyncItemCompletedHandler aComplete, object aUserState)
        {
            return null;
        }
        /// <summary>
        /// Unsupported.
        /// </summary>
        public IDeviceTask HB(IDataTarget aThumbnailSize, Size aResizeSize, SyncCompletedHandler aComplete, object aUserState)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Unsupported.
        /// </summary>
        public IDeviceTask IB(IDataSource aFolder, SyncCompletedHandler aComplete, object aUserState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Clears only the Unsaved bit and keeps the other flags.
        /// </summary>
        internal void MarkSaved()
        {
            mState &= ~QXH.Unsaved;
        }

        public PhotoManager IGB { get { return mPackage; } }

        public EYH Category { get { return BT.Category; } }

        public BYH Kind { get { return default(BYH); } }

        public QXH OB { get { return mState; } }

        public bool LZ { get { return BT.IsCameraRoll; } }

        public PhotoList HBB { get { return mJoins; } }
        IAlbumPhotoCollection QDI.HBB { get { return mJoins; } }

        object IObjectIdentifiable.TB { get { return BT.UniqueId; } }
        public int Cookie { get { return BT.Cookie; } }
        public Guid TB { get { return NHB; } }
        public Guid NHB { get { return BT.UniqueId; } }

        public string Title
        {
            get { return BT.Title; }
            // Writes only when the value differs by ordinal string equality.
            set { if (Title != value) { BT.Title = value; } }
        }

        public string LB { get { return Title; } }

        /// <summary>
        /// No cover id: always Guid.Empty.
        /// </summary>
        public Guid OHB { get { return Guid.Empty; } }

        /// <summary>
        /// Stored folder fields. The parameterless constructor leaves all of them at their
        /// defaults.
        /// </summary>
        public class FolderRecord : HTB
        {
            public int Cookie;
            public Guid UniqueId;
            public string Title;
            public EYH Category;
            public bool IsCameraRoll;

            public FolderRecord()
            {
            }

            public FolderRecord(int aCookie, Guid aUniqueId, string aTitle, EYH aType, bool aIsCameraRoll)
            {
                Cookie = aCookie;
                UniqueId = aUniqueId;
                Title = aTitle;
                Category = aType;
                IsCameraRoll = aIsCameraRoll;
            }
        }
    }
    internal class PhotoList : DataItemList<Photo, IAlbumPhoto>, IAlbumPhotoCollection, ICollection, IEnumerable, HWH
    {
        private PhotoFolder mParent;

        public PhotoList(PhotoFolder aParent)
        {
            mParent = aParent;
        }

        /// <summary>
        /// After the base handling, every change calls NHB on the manager's MW object, cast to FTB.
        /// </summary>
        protected override void EN(LWH aChange)
        {
            base.EN(aChange);
            ((FTB)mParent.IGB.MW).NHB();
        }

        IAlbumPhoto IAlbumPhotoCollection.OD(object aId)
        {
            return OD((Guid)aId);
        }
        /// <summary>
        /// Linear search by photo Id; returns the first match or null.
        /// </summary>
        public Photo OD(Guid aId)
        {
            Photo item;
            foreach (IAlbumPhoto media in this)
            {
                item = (Photo)media;
                if (item.NHB == aId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Treats the file as an image and uses the current time for both dates.
        /// </summary>
        public IAlbumPhoto I(string aPath)
        {
            var now = DateTime.Now;
            return I(aPath, MediaType.Image, now, now);
        }

        /// <summary>
        /// Creates an unsaved Photo for the path and appends it to this list.
        /// </summary>
        public IAlbumPhoto I(string aPath, MediaType aType, DateTime aCreationTime, DateTime aModificationTime)
        {
            Photo item = new Photo(mParent, aPath, aType, aCreationTime, aModificationTime);
            Add(item);
            return item;
        }

        void IAlbumPhotoCollection.Clear()
        {
            base.Clear();
        }

        bool IAlbumPhotoCollection.RN(IAlbumPhoto aItem)
        {
            return base.Remove(aItem);
        }

        void IAlbumPhotoCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAlbumPhoto IAlbumPhotoCollection.this[int index]
        {
            get { return base[index]; }
        }
    }
    internal class Photo : GTB<Photo.PhotoRecord>, IAlbumPhoto, BDI, IPictureDimensions, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IObjectIdentifiable, IPlayableMediaInfo, IMusicTags
    {
        private PhotoFolder mAlbum;
        private QXH mState;

        /// <summary>
        /// A new photo's state is Unsaved only. The cookie comes from the manager's OHB call and
        /// the Id is a new Guid, both passed to EB to fill the record.
        /// </summary>
        public Photo(PhotoFolder aAlbum, string aPath, MediaType aType, DateTime aCreationTime, DateTime aModificationTime)
        {
            mAlbum = aAlbum;
            mState = QXH.Unsaved;

            int cookie = aAlbum.IGB.OHB();
            Guid id = Guid.NewGuid();
            BT.EB(cookie, id, aPath, aType, aCreationTime, aModificationTime);
        }

        /// <summary>
        /// Adopts a stored record. The state flags stay at zero, and UpdateSize may read the file
        /// length from disk.
        /// </summary>
        public Photo(PhotoFolder aAlbum, PhotoRecord aData) : base(aData)
        {
            mAlbum = aAlbum;
            UpdateSize();
        }

        /// <summary>
        /// ND fills the record first and the album is set afterwards, which works because ND
        /// doesn't use the album.
        /// </summary>
        public Photo(PhotoManager.PhotoInfo aInfo, PhotoFolder aAlbum)
        {
            ND(aInfo);
            mAlbum = aAlbum;
        }

        /// <summary>
        /// Copies a PhotoInfo into the record. For a path ending in IMG_01.JPG, FileName becomes
        /// IMG_01.JPG and Extension becomes JPG, and a null path gives an empty Extension. The
        /// final Type is aInfo.Type, assigned after the switch.
        /// </summary>
        internal void ND(PhotoManager.PhotoInfo aInfo)
        {
            BT.Cookie = aInfo.Cookie;
            BT.Created = aInfo.Time;
            BT.Extension = (Path.GetExtension(aInfo.Path) ?? string.Empty).TrimStart('.');
            BT.Title = aInfo.Title;
            BT.FileName = Path.GetFileName(aInfo.Path);
            BT.ProfileType = PXH.Photo;
            switch (aInfo.Type)
            {
                case MediaType.Video:
                    BT.Type = MediaType.Video;
                    break;
                case MediaType.Image:
                    BT.Type = MediaType.Image;
                    break;
                default:
                    break;
            }
            // FilePath is replaced only for a non-empty path; otherwise the record keeps its
            // previous value.
            if (!string.IsNullOrEmpty(aInfo.Path))
            {
                BT.FilePath = aInfo.Path;
            }
            BT.Type = aInfo.Type;
            BT.Length = aInfo.Length;
            // FileType is derived from the extension by HQK.Z, so this has to run after Extension
            // is set.
            BT.FileType = HQK.Z(BT.Extension);
        }

        internal void ND(Photo.PhotoRecord aData)
        {
            BT = aData;
            UpdateSize();
        }

        /// <summary>
        /// Reads the length from disk only when the stored Length is negative. FileInfo throws for
        /// a null or empty FilePath, and its Length throws FileNotFoundException when the file is
        /// missing.
        /// </summary>
        private void UpdateSize()
        {
            if (BT.Length < 0)
            {
                FileInfo info = new FileInfo(BT.FilePath);
                if (info != null)
                {
                    BT.Length = info.Length;
                }
            }
        }

        public IDeviceTask AB(SyncItemCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public IDeviceTask GB(IDataSource aSyncSize, SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public IDeviceTask HB(IDataTarget aThumbnailSize, Size aResizeSize, SyncCompletedHandler aComplete, object aUserState)
        {
            return null;
        }

        public IDeviceTask IB(IDataSource aSyncSize, SyncCompletedHandler aComplete, object aUserState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps the file path in an OSK source and builds the task with XRK.I. It starts the task
        /// with IB and returns it whatever IB reports.
        /// </summary>
        public IDeviceTask FB(IDataTarget aFlags, SyncCompletedHandler aComplete, object aUserState)
        {
            ITK op = XRK.I((IDataSource)new OSK(LB), aFlags, aComplete, aUserState);

            bool result = op.IB();
            return op;
        }

        /// <summary>
        /// Ignores both arguments and opens the file at FilePath read-only. FileMode.Open throws
        /// when the file doesn't exist, and the caller must dispose the stream.
        /// </summary>
        public Stream EB(ZIL aOperation, FileOptions aFilesystemFlags)
        {
            return File.Open(LB, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Clears Unsaved and Modified together and keeps the other bits.
        /// </summary>
        internal void ClearChanges()
        {
            mState &= ~(QXH.Unsaved | QXH.Modified);
        }

        public PhotoFolder Album { get { return mAlbum; } }

        /// <summary>
        /// Null when the photo has no album.
        /// </summary>
        public PhotoManager Package
        {
            get
            {
                if (mAlbum != null)
                {
                    return mAlbum.IGB;
                }
                return null;
            }
        }

        object IObjectIdentifiable.TB { get { return NHB; } }

        public int Cookie { get { return BT.Cookie; } }
        public Guid TB { get { return BT.Id; } }
        public Guid NHB { get { return BT.Id; } }

        public string Title
        {
            get { return BT.Title; }
            set { BT.Title = value; }
        }
        public string KB { get { return BT.FileName; } }

        public string MB { get { return BT.Extension; } }

        public string LB { get { return BT.FilePath; } set { BT.FilePath = value; } }
        public long QB { get { return BT.Length; } set { BT.Length = value; } }

        public DateTime RB { get { return BT.Created; } set { BT.Created = value; } }
        public DateTime SB { get { return BT.Modified; } set { BT.Modified = value; } }

        public double YN { get { return BT.Latitude; } set { BT.Latitude = value; } }
        public double ZN { get { return BT.Longitude; } set { BT.Longitude = value; } }

        public int OHB { get { return BT.Rating; } }
        public PhotoOrientation XN { get { return BT.Orientation; } }

        /// <summary>
        /// The album's unique id. Throws NullReferenceException when Album is null.
        /// </summary>
        public Guid HV { get { return Album.TB; } }
        public PXH JB { get { return BT.ProfileType; } }
        public MediaType PB { get { return BT.Type; } set { BT.Type = value; } }
        public string NB { get { return BT.FileType; } }

        public QXH OB { get { return mState; } }

        /// <summary>
        /// For example, a video in a Videos-category album reports Attachment, a video in a
        /// Pictures album reports Video, and any non-video reports Picture. The album is read only
        /// for videos, so a photo without an album throws here only when it is a video.
        /// </summary>
        public MediaCategoryType RM
        {
            get
            {
                if (PB == MediaType.Video)
                {
                    if (mAlbum.Category == EYH.Videos)
                    {
                        return MediaCategoryType.Attachment;
                    }
                    return MediaCategoryType.Video;
                }
                return MediaCategoryType.Picture;
            }
        }

        public Size QM { get { return BT.Dimensions; } set { BT.Dimensions = value; } }

        public double PM { get { return BT.Duration; } }

        /// <summary>
        /// Music tags are not stored: the getters return empty or zero, and the setters discard the
        /// value.
        /// </summary>
        public string SM { get { return string.Empty; } set { } }
        public string TM { get { return string.Empty; } set { } }
        public string UM { get { return string.Empty; } set { } }
        public int WM { get { return 0; } set { } }

        public class PhotoRecord : HTB
        {
            public int Cookie;
            public Guid Id;
            public string Title;
            public string FileName;
            public string Extension;
            public string FilePath;
            public long Length;
            public DateTime Created;
            public DateTime Modified;
            public double Longitude;
            public double Latitude;
            public double Duration;
            public Size Dimensions;
            public PhotoOrientation Orientation;
            /// <summary>
            /// Defaults: profile Unknown, type Image, an empty FileType and a Rating of -1.
            /// </summary>
            public PXH ProfileType = PXH.Unknown;
            public MediaType Type = MediaType.Image;
            public string FileType = string.Empty;
            public int Rating = -1; //not supported

            public PhotoRecord()
            {
                // Both coordinates start as positive infinity and stay so until set.
                Longitude = Double.PositiveInfinity;
                Latitude = Double.PositiveInfinity;
            }
            /// <summary>
            /// The path first goes through ZOK.I with '_'. Only a non-empty result sets Title,
            /// FileName and Extension, and FilePath is then set to an empty string; for a result of
            /// holiday.png, Title is holiday, FileName is holiday.png and Extension is png.
            /// Coordinates are reset to positive infinity in every case.
            /// </summary>
            public void EB(int aCookie, Guid aId, string aPath, MediaType aType, DateTime aCreationTime, DateTime aModificationTime)
            {
                aPath = ZOK.I(aPath, '_');
                if (!string.IsNullOrEmpty(aPath))
                {
                    Title = Path.GetFileNameWithoutExtension(aPath);
                    FileName = Path.GetFileName(aPath);
                    Extension = Path.GetExtension(aPath).TrimStart('.');
                    FilePath = String.Empty;
                }
                Cookie = aCookie;
                Id = aId;
                Type = aType;
                Created = aCreationTime;
                Modified = aModificationTime;
                Longitude = Double.PositiveInfinity;
                Latitude = Double.PositiveInfinity;
            }
        }
    }
}
