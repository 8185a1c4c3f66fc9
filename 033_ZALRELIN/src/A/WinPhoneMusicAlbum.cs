/*
 * Groups WinPhoneMusic items under one folder path for a WinPhoneMusicManager. Both constructors
 * create the WinPhoneMusicList that holds the items. AU accepts the album's own changes first and
 * then the list's. AB runs a ZTB sync task whose TU callback only accepts changes, without
 * deleting anything on the device.
 */
namespace A
{
    #region Using Directives

    using System.Diagnostics;
    using System.Drawing;

    using ZALRELIN.Device;
    using System.IO;

    #endregion

    #region Class WinPhoneMusicAlbum

    internal class WinPhoneMusicAlbum : GTB<WinPhoneMusicAlbum.AlbumRecord>, CDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        /// <summary>
        /// Exposed as IGB; items use it to reach the device storage when uploading.
        /// </summary>
        private WinPhoneMusicManager owner;
        private WinPhoneMusicList items;
        /// <summary>
        /// Folder path read by LB and Title; the record-based constructor leaves it null.
        /// </summary>
        private string path;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EYH category;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BYH kind;

        #region Constructors

        /// <summary>
        /// A new album starts with record Id 0 and the given category.
        /// </summary>
        public WinPhoneMusicAlbum(WinPhoneMusicManager owner, string path, EYH category)
        {
            this.owner = owner;
            items = new WinPhoneMusicList(this);
            BT.Id = 0;
            Category = category;

            this.path = path;
        }

        public WinPhoneMusicAlbum(WinPhoneMusicManager owner, AlbumRecord record)
        {
            this.owner = owner;
            items = new WinPhoneMusicList(this);
            BT = record;
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The base accepts the album's own changes before the items do.
        /// </summary>
        public override void AU()
        {
            base.AU();

            items.AcceptChanges();
        }
        #endregion

        #region Properties

        public WinPhoneMusicManager IGB
        {
            get { return owner; }
        }

        #endregion



        #region Implemented Interfaces

        #region IGroup<IMediaItem>

        DDI CDI.HBB
        {
            get { return items; }
        }

        public WinPhoneMusicList HBB
        {
            get { return items; }
        }

        #endregion
        #region IMediaGroup

        public object TB
        {
            get { return BT.Id; }
        }

        /// <summary>
        /// Albums provide no thumbnail task and always return null.
        /// </summary>
        public IDeviceTask HB(IDataTarget target, Size size, SyncCompletedHandler completed, object state)
        {
            return null;
        }

        public EYH Category
        {
            get { return category; }
            set { category = value; }
        }

        public BYH Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        #endregion

        #region IMediaGroupInfo

        public string LB
        {
            get { return path; }
        }

        public QXH OB
        {
            get { return QXH.HE; }
        }

        #endregion
        #endregion

        /// <summary>
        /// Unlike WinPhoneMusic.TU, status IWH.Z only accepts changes, and every status returns
        /// true.
        /// </summary>
        protected virtual bool TU(ITK task, object state)
        {
            IWH status = FAB;

            switch (status)
            {
                case IWH.Z:
                    AU();

                    break;
            }

            return true;
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == IHK.GE)
            {
                AU();
            }
        }

        public IDeviceTask AB(SyncItemCompletedHandler completed, object state)
        {
            ZTB task = new ZTB(TU, null, OnSyncCompleted, state, completed, this);

            bool started = task.IB(); // Run contiguously

            return task;
        }
        /// <summary>
        /// Last segment of the path, for example "Music" for a path ending in "\\Music"; assigned
        /// values are ignored.
        /// </summary>
        public string Title
        {
            get { return Path.GetFileName(path); }
            set { }
        }
        #region Nested Types

        /// <summary>
        /// Holds only the numeric id returned through TB.
        /// </summary>
        internal class AlbumRecord : HTB
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private long id;

            public AlbumRecord()
            {
            }
            public long Id
            {
                get { return id; }
                set { id = value; }
            }
        }

        #endregion

    }
    #endregion
}
