/*
 * Represents one playlist of a backup: its record in BT, the album it belongs to (ParentId) and
 * its entry list. Playlists read from the database get their editing flags from their type. New
 * ones are fully editable, carry New and take the next command id from the device. The thumbnail
 * is found by searching the media of every album on the device for CoverId.
 */
using System;

namespace A
{
    /// <summary>
    /// A sync session (playlist) of a backup and its entries.
    /// </summary>
    internal class QSyncSessionItem : GTB<QSyncSessionItem.QSyncSessionInfo>, IFavoriteAlbum, AYH, IEditableTitle, IRecordTitle, ECI, IObjectIdentifiable, IDeviceItem, ISyncItem, IThumbnailSource
    {
        private iTunesBackupDevice m_backupDevice;
        private QSyncSessionEntryManager m_entries;
        private QXH m_flags;

        public QSyncSessionItem(iTunesBackupDevice backupDevice, Guid parentId, QSyncSessionItem.QSyncSessionInfo info)
            : base(info)
        {
            this.m_backupDevice = backupDevice;
            // The entry manager gets this item as owner, so entry changes can call BAB on it.
            this.m_entries = new QSyncSessionEntryManager(this);
            // The parentId argument replaces any ParentId in the loaded record.
            this.BT.ParentId = parentId;
            // previousFlags is read before the switch, and New is copied back afterwards only if
            // it was set at this point.
            QXH previousFlags = this.m_flags;
            // Normal, Event, Face and Place playlists become editable and visible. Smart and any
            // unknown type are reset to Visible only, so they cannot be renamed, deleted or have
            // entries added or removed.
            switch (info.Type)
            {
                case GCI.Normal:
                case GCI.Event:
                case GCI.Face:
                case GCI.Place:
                    this.m_flags |= QXH.Renamable | QXH.Deletable | QXH.ChildrenAddable | QXH.ChildrenRemovable | QXH.Visible;
                    break;
                case GCI.Smart:
                default:
                    this.m_flags = QXH.Visible;
                    break;
            }
            if ((previousFlags & QXH.New) == QXH.New)
            {
                this.m_flags |= QXH.New;
            }
        }

        public QSyncSessionItem(iTunesBackupDevice backupDevice, Guid parentId, GCI sessionType, string title)
        {
            this.m_backupDevice = backupDevice;
            // GetLastCommandId increments the device counter and returns the result. For example,
            // after loading playlists whose highest id was 12, the first new playlist gets 13 and
            // the next one 14.
            this.BT.Id = backupDevice.GetLastCommandId();
            this.m_flags |= QXH.Renamable | QXH.Deletable | QXH.ChildrenAddable | QXH.New | QXH.ChildrenRemovable | QXH.Visible;
            this.BT.ParentId = parentId;
            this.BT.UniqueId = Guid.NewGuid();
            this.BT.Title = title;
            this.BT.Type = sessionType;
            this.m_entries = new QSyncSessionEntryManager(this);
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncItemCompletedHandler callbackMethod, object context)
        {
            // Returns null; no task is produced.
            return null;
        }

        /// <summary>
        /// Thumbnail of the cover media.
        /// </summary>
        public IDeviceTask HB(IDataTarget thumbnailType, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            // Every album on the device is searched, not just this playlist's entries, for a media
            // whose Guid equals CoverId. There is no fallback to the first entry.
            NAH coverMedia = this.BackupDevice.FindMedia(this.CoverId);
            if (coverMedia != null)
            {
                return coverMedia.HB(thumbnailType, size, callbackMethod, context);
            }
            // When no cover is found, a TTK built with false is returned, as in the album
            // thumbnail.
            return new TTK(false, callbackMethod, context);
        }

        public IDeviceTask IB(IDataSource exportInfo, ZALRELIN.Device.SyncCompletedHandler callbackMethod, object context)
        {
            throw new NotSupportedException();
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

        public Guid UniqueId
        {
            get
            {
                return this.BT.UniqueId;
            }
        }

        object IFavoriteAlbum.PU
        {
            get
            {
                return this.BT.ParentId;
            }
        }

        public Guid ParentId
        {
            get
            {
                return this.BT.ParentId;
            }
        }

        object IFavoriteAlbum.RU
        {
            get
            {
                return this.CoverId;
            }
            set
            {
                // The interface setter unboxes to Guid, so a value of another type throws.
                this.CoverId = (Guid)value;
            }
        }

        public Guid CoverId
        {
            get
            {
                return this.BT.CoverId;
            }
            set
            {
                this.BT.CoverId = value;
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
                this.BT.Title = value;
            }
        }

        public EYH Category
        {
            get
            {
                // Every playlist reports the Playlist category, whatever the record's Category
                // field holds.
                return EYH.Playlist;
            }
        }

        public BYH Kind
        {
            get
            {
                return default(BYH);
            }
        }

        public GCI SessionType
        {
            get
            {
                return this.BT.Type;
            }
        }

        ICI IFavoriteAlbum.HBB
        {
            get
            {
                return this.m_entries;
            }
        }

        public QSyncSessionEntryManager Entries
        {
            get
            {
                return this.m_entries;
            }
        }

        public QXH Flags
        {
            get
            {
                return this.m_flags;
            }
        }

        public iTunesBackupDevice BackupDevice
        {
            get
            {
                return this.m_backupDevice;
            }
        }

        public class QSyncSessionInfo : HTB
        {
            public int Id;
            public Guid UniqueId;
            public Guid ParentId;
            public string Title;
            public GCI Type;
            public Guid CoverId;
            public YYG State;
            public EYH Category;

            public QSyncSessionInfo()
            {
            }
        }
    }
}
