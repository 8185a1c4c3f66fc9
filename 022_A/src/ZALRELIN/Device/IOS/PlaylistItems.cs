/*
 * Holds the entries of one playlist and routes the IPlaylistItems interface onto the base list,
 * casting object ids to long. Any add, delete or update of an entry marks the owning playlist
 * Modified when it was Unchanged, so saving the playlist also picks up its entry changes.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;

namespace ZALRELIN.Device.IOS
{
    class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        private Playlist owner;

        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Delete:
                case DataItemAction.Update:
                    // Only an Unchanged owner is promoted, so a playlist already AddNew, Deleted
                    // or Modified keeps its state.
                    if (owner.ItemState == DataItemState.Unchanged)
                        owner.SetModified();
                    break;
            }
        }

        /// <summary>
        /// The id must be a boxed long; a boxed int, for example, makes the cast throw
        /// InvalidCastException.
        /// </summary>
        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            return this.Add((long)mediaId);
        }

        public IPlaylistItem Add(long mediaId)
        {
            PlaylistItem item = new PlaylistItem(owner,mediaId);
            base.Add(item);

            return item;
        }

        /// <summary>
        /// Matches on MediaId, not Id, and returns the first match or null.
        /// </summary>
        public IPlaylistItem FindById(long id)
        {
            foreach (PlaylistItem PI in this)
            {
                if (PI.MediaId == id)
                    return PI;
            }

            return null;
        }

        IPlaylistItem IPlaylistItems.FindById(object id)
        {
            return Find((long)id);
        }

        /// <summary>
        /// Same MediaId match as FindById; the interface FindById routes here.
        /// </summary>
        public IPlaylistItem Find(long id)
        {
            foreach (PlaylistItem PI in this)
            {
                if (PI.MediaId == id)
                    return PI;
            }

            return null;
        }

        bool IPlaylistItems.RemoveById(object id)
        {
            return RemoveById((long)id);
        }

        /// <summary>
        /// Compares the entry Id, which equals the media id for entries made by Add. It scans from
        /// the end, removes only the last match, and returns false when nothing matches.
        /// </summary>
        public bool RemoveById(long id)
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                IPlaylistItem PI = this[i];
                if ((long)PI.Id == id)
                {
                    RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        bool IPlaylistItems.Contains(IPlaylistItem value)
        {
            return base.Contains(value);
        }

        void IPlaylistItems.Clear()
        {
            base.Clear();
        }

        bool IPlaylistItems.Remove(IPlaylistItem value)
        {
            return base.Remove(value);
        }

        void IPlaylistItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPlaylistItem IPlaylistItems.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
