/*
 * Holds the PlaylistItem entries of one Playlist and exposes them as IPlaylistItems. Adding by
 * media id creates a new item with a random id. Lookup and removal compare the item's int id with
 * an object argument, so callers must pass a boxed int, and the explicit interface members forward
 * to the base DataItemList operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

#pragma warning disable 0067

namespace ZALRELIN.Device.iTunesBackup
{
    class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        private Playlist owner;
        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }

        #region IPlaylistItems Members

        /// <summary>
        /// Adds the specified media ID.
        /// </summary>
        /// <param name="mediaId">The media ID.</param>
        /// <returns></returns>
        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            // The unboxing cast accepts only a boxed int: 7 works, 7L throws InvalidCastException
            // and null throws NullReferenceException.
            PlaylistItem item = new PlaylistItem((int)mediaId);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// Finds the by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public IPlaylistItem FindById(object id)
        {
            foreach (PlaylistItem item in this)
            {
                // int.Equals(object) is true only for a boxed int of equal value, so an id of 5L
                // finds nothing even when an item has id 5.
                if (item.Id.Equals(id))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public bool RemoveById(object id)
        {
            // Scans from the end and stops at the first hit, so with duplicate ids only the last
            // one is removed.
            for (int i = base.Count - 1; i >= 0; i--)
            {
                IPlaylistItem item = base[i];
                if (item.Id.Equals(id))
                {
                    base.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        #endregion


        #region IList<IPlaylistItem> Members

        bool IPlaylistItems.Contains(IPlaylistItem value)
        {
            return this.Contains(value);
        }

        void IPlaylistItems.Clear()
        {
            this.Clear();
        }

        bool IPlaylistItems.Remove(IPlaylistItem value)
        {
            return this.Remove(value);
        }

        void IPlaylistItems.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IPlaylistItem IPlaylistItems.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
