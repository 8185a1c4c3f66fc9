/*
 * Links a playlist entry to a media id, with a random int id, an order that defaults to zero and a
 * Media reference that stays null until assigned.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
    class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem
    {
        private IPlayableMedia music;
        public PlaylistItem(int mediaid)
        {
            Record.mediaid = mediaid;
            // A new Random seeded from a fresh GUID's hash keeps items created in quick succession
            // from drawing the same number; Next() yields 0 up to int.MaxValue - 1, so ids are
            // random rather than sequential.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next(); ;
        }

        #region IPlaylistItem Members

        public object MediaId
        {
            get { return this.Record.mediaid; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        public bool Checked { get; set; }

        #endregion

        #region IIntIdKeyDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        #endregion

        public IPlayableMedia Media
        {
            get { return music; }
            set { music = value; }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public class ItemRecord : DataRecord
        {
            public int id;
            public int order;
            public int mediaid = 0;
        }

    }
}
