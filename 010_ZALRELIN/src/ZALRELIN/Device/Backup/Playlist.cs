/*
 * Represents one playlist of a backup as a PlaylistRecord plus a PlaylistItems list of its
 * entries. It is built either from a loaded record or from a name, with the id set afterwards by
 * Playlists.Add. Reading Record rebuilds the record's Items from the current entry list, and
 * accepting changes also accepts the entries. Most properties read straight from the record, while
 * kind, category, attributes and the Apple Music flag are fixed.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    internal class Playlist : DeviceObject<PlaylistRecord>, IPlaylist, IObjectIdKeyDataItem, IMobileItemSync {
        Playlists owner;
        private PlaylistItems items;
        /// <summary>
        /// The same for every playlist: readable, local, deletable, movable and writable; nothing
        /// in this class changes it.
        /// </summary>
        private MediaAttributes attrs
            = MediaAttributes.Readable
            | MediaAttributes.Local
            | MediaAttributes.Delete
            | MediaAttributes.Move
            | MediaAttributes.Writable;

        /// <summary>
        /// Loaded playlist: its entries are added afterwards by Playlists.OnLoad, not taken from
        /// record.Items here.
        /// </summary>
        internal Playlist(Playlists owner, PlaylistRecord record) {
            this.owner = owner;
            this.items = new PlaylistItems(this);
            Record = record;
        }

        /// <summary>
        /// New playlist: only the title is set here; Playlists.Add assigns the id.
        /// </summary>
        internal Playlist(Playlists owner, string name) {
            this.owner = owner;
            this.items = new PlaylistItems(this);
            Record.Title = name;
        }

        #region IDataItem
        /// <summary>
        /// Copies from any IPlaylist after base.Assign. Times are converted from local to UTC and
        /// copied only when set, so a source holding DateTime.MinValue keeps this playlist's
        /// existing time. Entries are not copied.
        /// </summary>
        public override void Assign(object src) {
            base.Assign(src);
            IPlaylist source = src as IPlaylist;
            if (source != null) {
                Record.Title = source.Title;
                Record.PlayOrder = source.PlayOrder;
                Record.IsSmart = source.IsSmart;
                Record.IsFolder = source.IsFolder;
                Record.Shuffled = source.Shuffled;
                Record.ShuffleItems = source.ShuffleItems;
                Record.SmartCriteria = source.SmartCriteria;
                Record.SmartInfo = source.SmartInfo;
                if (source.AddedTime != DateTime.MinValue)
                    Record.AddedTime = Util.LocalToUtc(source.AddedTime);
                if (source.ModifiedTime != DateTime.MinValue)
                    Record.ModifiedTime = Util.LocalToUtc(source.ModifiedTime);
            }
        }

        /// <summary>
        /// Each read replaces record.Items with fresh records from the entry list, so a caller
        /// reading Record gets the current entries, and anything written directly to record.Items
        /// is overwritten on the next read.
        /// </summary>
        public override PlaylistRecord Record {
            get {
                PlaylistRecord record = base.Record;
                record.Items = this.items.GetRecords<PlaylistItemRecord>();
                return record;
            }
        }
        #endregion
        #region PodObject
        /// <summary>
        /// The playlist is accepted first, then its entries.
        /// </summary>
        public override void AcceptChanges() {
            base.AcceptChanges();
            this.items.AcceptChanges();
        }
        #endregion
        #region IMediaFolder
        public IAsyncTask GetThumbnail(ZALRELIN.Device.IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState) {
            return null;
        }
        #endregion

        object IObjectIdKeyDataItem.Id {
            get {
                return Record.Id;
            }
        }

        /// <summary>
        /// The record id is cast to int on read; Playlists hands out ids from an int counter.
        /// </summary>
        public int Id {
            get {
                return (int)Record.Id;
            }
            set {
                Record.Id = value;
            }
        }

        public string Title {
            get {
                return Record.Title;
            }
            set {
                Record.Title = value;
            }
        }

        /// <summary>
        /// Fixed: every playlist reports Standard kind, Playlist category and IsAppleMusic false.
        /// </summary>
        public PlaylistKind Kind {
            get {
                return PlaylistKind.Standard;
            }
        }

        public MediaAttributes Attributes {
            get {
                return this.attrs;
            }
        }

        public MediaFolderCategory Category {
            get {
                return MediaFolderCategory.Playlist;
            }
        }

        IPlaylistItems IPlaylist.Items {
            get {
                return this.items;
            }
        }

        public PlaylistItems Items {
            get {
                return this.items;
            }
        }

        private long ParentId {
            get {
                return Record.ParentId;
            }
        }
        object IPlaylist.ParentId {
            get { return Record.ParentId; }
        }
        public bool IsSmart {
            get {
                return Record.IsSmart;
            }
        }

        public bool IsFolder {
            get {
                return Record.IsFolder;
            }
        }

        public byte[] SmartCriteria {
            get {
                return Record.SmartCriteria;
            }
        }

        public byte[] SmartInfo {
            get {
                return Record.SmartInfo;
            }
        }

        /// <summary>
        /// Returns the stored record time, which Assign writes in UTC.
        /// </summary>
        public DateTime AddedTime {
            get {
                return Record.AddedTime;
            }
        }

        public DateTime ModifiedTime {
            get {
                return Record.ModifiedTime;
            }
        }

        public bool Shuffled {
            get {
                return Record.Shuffled;
            }
        }

        public bool Reversed {
            get {
                return Record.Reversed;
            }
        }

        public int PlayOrder {
            get {
                return Record.PlayOrder;
            }
        }

        public bool ShuffleItems {
            get {
                return Record.ShuffleItems;
            }
        }

        public bool IsAppleMusic {
            get {
                return false;
            }
        }

        #region IMobileItemSync implementations
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState) {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
