/*
 * Holds one album of a backup: its record (a QInformationInfo kept in BT) together with the media
 * list built for it, exposed through the device interfaces. A newly created album gets full
 * editing flags including New. An album rebuilt from the database gets only the child flags its
 * category allows. The item listens to its own media list, so adding, removing or resetting media
 * calls BAB while the item still reads Unchanged. Thumbnails come from the cover media, or from
 * the first media outside the Library; Sync returns no task and IB throws.
 */
using System;

namespace A
{
    /// <summary>
    /// An information item (album) of a backup and its media.
    /// </summary>
    internal class QInformationItem : GTB<QInformationItem.QInformationInfo>, QDI, CYH, AYH, IEditableTitle, IRecordTitle, IObjectIdentifiable, IDeviceItem, ISyncItem, ECI, IThumbnailSource
    {
        private iTunesBackupDevice m_backupDevice;
        private QInformationMediaManager m_mediaList;
        /// <summary>
        /// Editing flags; written only by the constructors, and afterwards changed only by
        /// ClearNewFlag removing New.
        /// </summary>
        private QXH m_flags;

        internal QInformationItem(iTunesBackupDevice backupDevice, int id, Guid uniqueId, string title, EYH category)
        {
            this.m_backupDevice = backupDevice;
            this.m_mediaList = new QInformationMediaManager(this);
            // A user-created album is fully editable and visible, and carries New until
            // ClearNewFlag is called.
            this.m_flags = QXH.Renamable | QXH.Deletable | QXH.ChildrenAddable | QXH.New | QXH.ChildrenRemovable | QXH.Visible;
            ((FTB)this.m_mediaList).OHB += new MWH(this.OnMediaListChanged);
            this.BT = new QInformationItem.QInformationInfo(id, Guid.NewGuid(), title, category, YYG.I);
        }

        internal QInformationItem(iTunesBackupDevice backupDevice, QInformationItem.QInformationInfo info)
            : base(info)
        {
            this.m_backupDevice = backupDevice;
            this.m_mediaList = new QInformationMediaManager(this);
            ((FTB)this.m_mediaList).OHB += new MWH(this.OnMediaListChanged);
            // A loaded album starts with no flags, so it is not Visible, Renamable or Deletable,
            // and the switch only adds child flags. For example, a CameraRoll album can receive
            // media but not lose them, a Library album can do both, and any other category stays
            // at zero.
            this.m_flags = (QXH)0;
            switch (info.Category)
            {
                case EYH.CameraRoll:
                    this.m_flags |= QXH.ChildrenAddable;
                    break;
                case EYH.Library:
                    this.m_flags |= QXH.ChildrenAddable | QXH.ChildrenRemovable;
                    break;
            }
        }

        private void OnMediaListChanged(object sender, NWH e)
        {
            // Only structural changes (reset, add, remove) matter; other change types leave the
            // state alone. BAB is called only while FAB reads Unchanged, so an item already in
            // another state is not touched again.
            JWH changeType = e.I;
            if (changeType == JWH.Reset || changeType == JWH.ItemAdded || changeType == JWH.ItemRemoved)
            {
                if (base.FAB == IWH.Unchanged)
                {
                    base.BAB();
                }
            }
        }

        internal void SetId(int id)
        {
            // Overwrites the record's id in place; the unique id and all other fields are kept.
            this.BT.Id = id;
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncItemCompletedHandler callbackMethod, object context)
        {
            // Returns null rather than a task, so callers get nothing to wait on.
            return null;
        }

        /// <summary>
        /// Thumbnail of the cover media, or of the first media when there is no cover.
        /// </summary>
        public IDeviceTask HB(IDataTarget thumbnailType, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            // The cover is looked up among this album's own media by CoverId. When nothing
            // matches, the first media is used unless the album is the Library: a CameraRoll album
            // with 3 media and no matching cover shows media 0, while the Library in the same case
            // gets no thumbnail.
            IAlbumPhoto coverMedia = this.MediaList.Find(this.CoverId);
            if (coverMedia == null)
            {
                if (this.Category != EYH.Library)
                {
                    if (this.MediaList.Count > 0)
                    {
                        coverMedia = this.m_mediaList[0];
                    }
                }
            }
            if (coverMedia != null)
            {
                return ((IThumbnailSource)coverMedia).HB(thumbnailType, size, callbackMethod, context);
            }
            // With no cover media, a TTK built with false plus the callback and context is
            // returned, so callers still receive a task object.
            return new TTK(false, callbackMethod, context);
        }

        public IDeviceTask IB(IDataSource exportInfo, ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            // Export is not supported; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        internal void ClearNewFlag()
        {
            // Clears only the New bit and leaves every other flag as it is.
            this.m_flags &= ~QXH.New;
        }

        public iTunesBackupDevice BackupDevice
        {
            get
            {
                return this.m_backupDevice;
            }
        }

        public EYH Category
        {
            get
            {
                return this.BT.Category;
            }
        }

        public BYH Kind
        {
            get
            {
                return default(BYH);
            }
        }

        public QXH Flags
        {
            get
            {
                return this.m_flags;
            }
        }

        public YYG State
        {
            get
            {
                return this.BT.State;
            }
        }

        public QInformationMediaManager MediaList
        {
            get
            {
                return this.m_mediaList;
            }
        }

        IAlbumPhotoCollection QDI.HBB
        {
            get
            {
                return this.m_mediaList;
            }
        }

        object IObjectIdentifiable.TB
        {
            get
            {
                return this.BT.UniqueId;
            }
        }

        public int Id
        {
            get
            {
                return this.BT.Id;
            }
        }

        /// <summary>
        /// Key, UniqueId and the IObjectIdentifiable key all read the record's UniqueId, so lookups
        /// through any of them see the same Guid.
        /// </summary>
        public Guid Key
        {
            get
            {
                return this.UniqueId;
            }
        }

        public Guid UniqueId
        {
            get
            {
                return this.BT.UniqueId;
            }
        }

        public string Title
        {
            get
            {
                return this.BT.Title;
            }
            set
            {
                // Writes only when the value differs, using ordinal string equality, so setting
                // the same title leaves the record untouched.
                if (this.Title != value)
                {
                    this.BT.Title = value;
                }
            }
        }

        public string Name
        {
            get
            {
                return this.Title;
            }
        }

        public Guid CoverId
        {
            get
            {
                return this.BT.CoverId;
            }
        }

        /// <summary>
        /// The album record kept in BT: public fields with no validation. The full constructor
        /// leaves CoverId at Guid.Empty, and the parameterless one leaves every field at its
        /// default.
        /// </summary>
        public class QInformationInfo : HTB
        {
            public int Id;
            public Guid UniqueId;
            public Guid CoverId;
            public string Title;
            public EYH Category;
            public YYG State;

            public QInformationInfo()
            {
            }

            public QInformationInfo(int id, Guid uniqueId, string title, EYH category, YYG state)
            {
                this.Id = id;
                this.UniqueId = uniqueId;
                this.Title = title;
                this.Category = category;
                this.State = state;
            }
        }
    }
}
