/*
 * Represents one entry of a playlist: a PlaylistItemRecord holding the entry id, the media id it
 * points to and its order, plus a Checked flag and a media reference that live only on the object
 * and are not part of the record.
 */
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    internal class PlaylistItem : DeviceObject<PlaylistItemRecord>, IPlaylistItem, IObjectIdKeyDataItem, IMobileItemSync {
        Playlist owner;
        IPlayableMedia music;

        /// <summary>
        /// Static, so ids count up over every playlist in the process. Loaded ids move the
        /// counter up, so a new id follows the highest loaded one.
        /// </summary>
        static int maxId;

        /// <summary>
        /// Loading constructor: raises the shared counter to this record's id, so loading ids 3 and
        /// 7 makes the next new entry 8.
        /// </summary>
        public PlaylistItem(Playlist owner, PlaylistItemRecord record) {
            this.owner = owner;
            this.Record = record;
            if (record.Id > maxId)
                maxId = (int)record.Id;
        }

        /// <summary>
        /// New entry: the counter is pre-incremented before use, so ids start at 1 when nothing has
        /// been loaded.
        /// </summary>
        public PlaylistItem(Playlist owner, long mediaid) {
            this.owner = owner;
            this.Record.MediaId = mediaid;
            this.Record.Id = ++maxId;
        }

        public object MediaId {
            get {
                return Record.MediaId;
            }
        }

        #region IPodPlaylistItem
        public int Order {
            get {
                return Record.Order;
            }
            set {
                Record.Order = value;
            }
        }
        #endregion

        #region IObjectKeyDataItem
        object IObjectIdKeyDataItem.Id {
            get {
                return Record.Id;
            }
        }
        public int Id {
            get {
                return (int)Record.Id;
            }
            set {
                Record.Id = value;
            }
        }
        #endregion

        /// <summary>
        /// Stored only on this object, not in the record.
        /// </summary>
        public bool Checked {
            get;
            set;
        }

        /// <summary>
        /// Set by callers; the constructors leave it null, and only MediaId identifies the media in
        /// the record.
        /// </summary>
        public IPlayableMedia Media {
            get {
                return this.music;
            }

            set {
                this.music = value;
            }
        }

        #region IMobileItemSync implementations
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState) {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
