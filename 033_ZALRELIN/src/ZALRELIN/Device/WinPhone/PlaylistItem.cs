/*
 * Represents one entry of a playlist. An ItemRecord holds the media id string, the order and a
 * random integer id. An optional IPlayableMedia reference and a Checked flag are held outside the
 * record.
 */
using System;
using ZALRELIN.Device;
namespace ZALRELIN.Device.WinPhone
{
    class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem
    {
        private IPlayableMedia music;

        public PlaylistItem(string mediaid)
        {
            Record.mediaid = mediaid;
            // The id is a random non-negative int seeded from a new Guid's hash, so two items can
            // share an id. PlaylistItems.FindById then returns the first such item and RemoveById
            // the last.
            Record.id= new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        #region IPlaylistItem 成员

        public object MediaId
        {
            get { return Record.mediaid; }
        }

        public int Order
        {
            get
            {
                return Record.order;
            }
            set
            {
                Record.order = value;
            }
        }
        public bool  Checked
        { set; get; }
        #endregion

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// Hands out the record's int id boxed, which is the value PlaylistItems compares against.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        public int Id
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;
            }
        }
        #endregion

        #region IPlaylistItem 成员


        public IPlayableMedia Media
        {
            get
            {
                return music;
            }
            set
            {
                music = value;
            }
        }
        #endregion

        #region IMobileItemSync 成员

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // Items are not saved one by one; this throws NotSupportedException, and the playlist
            // writes all of its items instead.
            throw new NotSupportedException();
        }

        #endregion
        #region class
        public class ItemRecord : DataRecord
        {
            public int id;
            public int order;
            public string mediaid;
        }
        #endregion
    }

}
