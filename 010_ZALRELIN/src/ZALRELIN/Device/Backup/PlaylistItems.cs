/*
 * Holds the entries of one playlist, adds entries by media id, finds and removes them by entry id,
 * and marks the owning playlist modified when an entry changes.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    internal class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems {
        private Playlist owner;

        public PlaylistItems(Playlist owner) {
            this.owner = owner;
        }

        /// <summary>
        /// Only property, attribute and id changes count. The playlist is marked modified only
        /// while it is Unchanged, so any other state is left as it is.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e) {
            base.OnItemChanged(e);
            if (e.Action != DataItemAction.AssignProperties &&
                e.Action != DataItemAction.SetAttribute &&
                e.Action != DataItemAction.AssignId)
                return;
            if (this.owner.ItemState == DataItemState.Unchanged)
                this.owner.SetModified();
        }

        #region IPlaylistItems implementations
        /// <summary>
        /// mediaId must be a boxed long; unboxing any other type, such as a boxed int, throws
        /// InvalidCastException. The new entry takes its id from PlaylistItem's shared counter.
        /// </summary>
        IPlaylistItem IPlaylistItems.Add(object mediaId) {
            PlaylistItem result = new PlaylistItem(this.owner, (long)mediaId);
            base.Add(result);
            return result;
        }

        /// <summary>
        /// Returns the first entry whose Id equals id, or null. Equals on the boxed int Id matches
        /// only an int of the same value.
        /// </summary>
        public IPlaylistItem FindById(object id) {
            foreach (PlaylistItem item in this) {
                if (item.Id.Equals(id))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Scans from the end, so only the last matching entry is removed and true returned; false
        /// when nothing matches.
        /// </summary>
        public bool RemoveById(object id) {
            for (int i = this.Count - 1; i >= 0; --i) {
                IPlaylistItem item = this[i];
                if (item.Id.Equals(id)) {
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region ICollection<IPlaylistItem> implementations
        bool IPlaylistItems.Contains(IPlaylistItem value) {
            return base.Contains(value);
        }

        void IPlaylistItems.Clear() {
            base.Clear();
        }

        bool IPlaylistItems.Remove(IPlaylistItem value) {
            return base.Remove(value);
        }
        #endregion

        #region IList<IPlaylistItem> implementations
        void IPlaylistItems.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        IPlaylistItem IPlaylistItems.this[int index] {
            get { return base[index]; }
        }
        #endregion
    }
}
