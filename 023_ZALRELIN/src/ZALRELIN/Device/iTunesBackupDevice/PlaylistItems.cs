/*
 * Holds the PlaylistItem entries of one Playlist. It adds lookup and removal by item id on top of
 * the DataItemList base.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;

    class PlaylistItems : DataItemList<PlaylistItem, IPlaylistItem>, IPlaylistItems
    {
        private Playlist owner;

        public PlaylistItems(Playlist owner)
        {
            this.owner = owner;
        }

        IPlaylistItem IPlaylistItems.Add(object mediaId)
        {
            // mediaId must be a boxed int; a boxed long or a string throws InvalidCastException.
            PlaylistItem item = new PlaylistItem((int)mediaId);
            base.Add(item);
            return item;
        }

        public IPlaylistItem FindById(object id)
        {
            foreach (PlaylistItem item in this)
            {
                // Id is boxed as an int before Equals, so a long id of the same value does not
                // match; returns the first match or null.
                if (item.Id.Equals(id))
                    return item;
            }
            return null;
        }

        public bool RemoveById(object id)
        {
            // Scans from the end and removes only the last item with the id, returning false if no
            // item has it.
            for (int i = Count - 1; i >= 0; --i)
            {
                IPlaylistItem move = base[i];

                if (move.Id.Equals(id))
                {
                    RemoveAt(i);
                    return true;
                }
            }
            
            return false;
        }

        #region IPlaylistItems Members


        IPlaylistItem IPlaylistItems.this[int index]
        {
            get { return base[index]; }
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

        #endregion
    }
}
