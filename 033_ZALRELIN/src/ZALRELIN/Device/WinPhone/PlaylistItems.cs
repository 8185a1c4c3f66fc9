/*
 * Holds the items of one Playlist. Each change made through IPlaylistItems (adding, removing or
 * clearing) calls setNeedSave on the owner, so the next save of the playlist rewrites it on the
 * device. The base Add, which iniData uses when loading, does not flag the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device;
namespace ZALRELIN.Device.WinPhone
{
    class PlaylistItems : DataItemList<PlaylistItem, ZALRELIN.Device.IPlaylistItem>, IPlaylistItems 
    {
        private Playlist owner;

        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }
        #region IPlaylistItems 成员

        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            // The media id must be a string or null; any other type throws InvalidCastException.
            PlaylistItem result = new PlaylistItem((string)mediaId);
            base.Add(result);
            // The check only skips a repeated call, since setNeedSave just sets the flag to true.
            if (!owner.IsNeedSave)
            {
                owner.setNeedSave();
            }
            return result;
        }

        public IPlaylistItem FindById(object id)
        {
            foreach (PlaylistItem item in this)
            {
                // Uses boxed int equality, so id must be a boxed int: a long 5 or the string "5"
                // matches nothing.
                if (item.Id.Equals(id))
                    return item;
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            // Scans from the end and removes at most one item, the last one with that id. Removal
            // flags the playlist for save.
            for (int i = Count - 1; i >= 0; i--)
            {
                IPlaylistItem item = this[i];
                if (item.Id.Equals(id))
                {
                    RemoveAt(i);
                    if (!owner.IsNeedSave)
                    {
                        owner.setNeedSave();
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region IList Members

        bool IPlaylistItems.Contains(IPlaylistItem value)
        {
            return base.Contains(value);
        }

        void IPlaylistItems.Clear()
        {
            // Marks the owner even when the list was already empty.
            base.Clear();
            if (!owner.IsNeedSave)
            {
                owner.setNeedSave();
            }
        }

        bool IPlaylistItems.Remove(IPlaylistItem value)
        {
            bool removed = base.Remove(value);
            // The owner is marked only when something was actually removed.
            if (removed && !owner.IsNeedSave)
            {
                owner.setNeedSave();
            }
            return removed;
        }

        void IPlaylistItems.RemoveAt(int index)
        {
            base.RemoveAt(index);
            if (!owner.IsNeedSave)
            {
                owner.setNeedSave();
            }
        }

        /// <summary>
        /// Read-only by index; this interface has no setter.
        /// </summary>
        IPlaylistItem IPlaylistItems.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
