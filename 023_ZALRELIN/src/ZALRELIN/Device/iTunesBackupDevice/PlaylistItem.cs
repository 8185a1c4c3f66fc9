/*
 * Links one playlist entry to a track id, with its own item id and an order value kept in
 * ItemRecord.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using ZALRELIN.Device.Backup;
    using System;

    class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Shared by all instances; the lock around Next is needed because Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random idRandom = new Random();

        IPlayableMedia music;

        public PlaylistItem(int mediaid)
        {
            this.Record.mediaid = mediaid;
            lock (idRandom)
            {
                // The item id is a random non-negative int below int.MaxValue, so two items can
                // get the same id.
                this.Record.id = idRandom.Next();
            }
        }

        #region IObjectIdKeyDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        #region IPlaylistItem Members

        public object MediaId
        {
            get { return this.Record.mediaid; }
        }

        /// <summary>
        /// Stays 0 unless set.
        /// </summary>
        public int Order
        {
            get { return this.Record.order; }
            set { this.Record.order = value; }
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        /// <summary>
        /// Null until set; the constructor stores only the track id.
        /// </summary>
        public IPlayableMedia Media
        {
            get { return this.music; }
            set { this.music = value; }
        }

        #endregion

        #region class ItemRecord
        public class ItemRecord : DataRecord
        {
            public int id;
            public int order;
            public int mediaid;
        }
        #endregion
    }
}
