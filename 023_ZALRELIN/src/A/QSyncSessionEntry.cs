/*
 * Links a playlist to one media of an album by storing the media Guid and the album (folder) Guid
 * in its record. Entries read from the database keep their record but take the folder id they are
 * given. New entries get a fresh unique id and an explicit order. The Media and Folder references
 * are plain slots that no constructor fills, so they stay null until a caller sets them.
 */
using System;

namespace A
{
    /// <summary>
    /// An entry of a sync session that refers to a media of an information item.
    /// </summary>
    internal class QSyncSessionEntry : GTB<QSyncSessionEntry.QSyncSessionEntryInfo>, JCI, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private QSyncSessionItem m_sessionItem;
        private CYH m_folder;
        private ICategorizedMedia m_media;
        private bool m_isNew;

        public QSyncSessionEntry(QSyncSessionItem sessionItem, Guid folderId, QSyncSessionEntry.QSyncSessionEntryInfo info)
            : base(info)
        {
            this.m_sessionItem = sessionItem;
            // The folderId argument overwrites any FolderId the loaded record carried;
            // QSyncSessionManager passes the Guid of the album that matches the entry's category.
            this.BT.FolderId = folderId;
        }

        public QSyncSessionEntry(QSyncSessionItem sessionItem, Guid folderId, Guid mediaId, int order, bool isNew)
        {
            this.m_sessionItem = sessionItem;
            // isNew is kept only in this field; the record itself has no New marker.
            this.m_isNew = isNew;
            // Each new entry gets its own fresh Guid, which is the key that Find and RemoveByKey
            // match on.
            this.BT.UniqueId = Guid.NewGuid();
            this.BT.FolderId = folderId;
            this.BT.MediaId = mediaId;
            this.BT.Order = order;
        }

        public QSyncSessionEntry(QSyncSessionItem sessionItem, Guid folderId, Guid mediaId, bool isNew)
            : this(sessionItem, folderId, mediaId, 0, isNew)
        {
        }

        public IDeviceTask Sync(ZALRELIN.Device.SyncItemCompletedHandler callbackMethod, object context)
        {
            return null;
        }

        public Guid UniqueId
        {
            get
            {
                return this.BT.UniqueId;
            }
        }

        public Guid MediaId
        {
            get
            {
                return this.BT.MediaId;
            }
        }

        object IObjectIdentifiable.TB
        {
            get
            {
                return this.BT.UniqueId;
            }
        }

        /// <summary>
        /// The JCI keys hand out the folder Guid and the media Guid boxed as object.
        /// </summary>
        object JCI.HV
        {
            get
            {
                return this.BT.FolderId;
            }
        }

        public Guid FolderId
        {
            get
            {
                return this.BT.FolderId;
            }
        }

        object JCI.KL
        {
            get
            {
                return this.BT.MediaId;
            }
        }

        public int Order
        {
            get
            {
                return this.BT.Order;
            }
            set
            {
                this.BT.Order = value;
            }
        }

        public ICategorizedMedia Media
        {
            get
            {
                return this.m_media;
            }
            set
            {
                this.m_media = value;
            }
        }

        public CYH Folder
        {
            get
            {
                return this.m_folder;
            }
            set
            {
                this.m_folder = value;
            }
        }

        /// <summary>
        /// Category is what the playlist loader maps to an album Guid; there, an entry whose
        /// category has no album is dropped.
        /// </summary>
        public class QSyncSessionEntryInfo : HTB
        {
            public Guid UniqueId;
            public Guid MediaId;
            public Guid FolderId;
            public int Order;
            public EYH Category;

            public QSyncSessionEntryInfo()
            {
            }
        }
    }
}
