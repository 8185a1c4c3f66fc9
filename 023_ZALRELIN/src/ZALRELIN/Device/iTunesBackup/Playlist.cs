/*
 * Wraps an iTunes playlist as an IPlaylist, holding its id and name in a ListRecord and its
 * entries in a PlaylistItems list. Either constructor builds one PlaylistItem per track id, from a
 * Syromex playlist or from MusicDetail entries. Both leave the item list null when there are no
 * entries, so Items can return null. Kind, Attributes, Category and IsAppleMusic return fixed
 * values, and several IMedia and ISourcedMedia members throw NotImplementedException.
 */
using System;
using System.Drawing;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackup
{
    class Playlist : DataItem<Playlist.ListRecord>, IPlaylist
    {
        private PlaylistItems items;
        public Playlist(Syromex.iTunes.Playlist playList)
        {

            // The library's id is cast to int here; MusicManager then overwrites it with its own
            // numbering through the Id setter.
            Record.id = (int)playList.Id;
            Record.name = playList.Name;

            if (playList.Items != null && playList.Items.Count > 0)
            {
                items = new PlaylistItems(this);
                foreach (Syromex.iTunes.PlaylistItem playitem in playList.Items)
                {
                    // Entries carry only the track id; their Media stays null.
                    PlaylistItem listitem = new PlaylistItem(playitem.TrackId);
                    items.Add(listitem);
                }
            }
        }

        /// <summary>
        /// Gives the same result as the other constructor but from MusicDetail ids, with a null
        /// item list for a null or empty array.
        /// </summary>
        public Playlist(int id, string name, MusicDetail[] tracks)
        {
            this.Record.id = id;
            this.Record.name = name;
            if (tracks != null && tracks.Length > 0)
            {
                items = new PlaylistItems(this);
                foreach (MusicDetail track in tracks)
                {
                    PlaylistItem listitem = new PlaylistItem(track.ID);
                    items.Add(listitem);
                }
            }
        }

        #region IIntIdItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        #endregion

        #region IPlaylist Members

        /// <summary>
        /// The setter lets the loader renumber playlists 1, 2, 3.
        /// </summary>
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public PlaylistKind Kind
        {
            get { return PlaylistKind.None; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Playlist; }
        }

        /// <summary>
        /// Returns the same list as Items, null for a playlist without entries.
        /// </summary>
        IPlaylistItems IPlaylist.Items
        {
            get { return items; }
        }
        public PlaylistItems Items
        {
            get { return items; }
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        public bool IsSmart
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        public class ListRecord : DataRecord
        {
            public int id;
            public string name;
        }





        #region ISourcedMedia Members

        public bool IsFolder
        {
            get { throw new NotImplementedException(); }
        }

        public bool Shuffled
        {
            get { throw new NotImplementedException(); }

        }

        public bool ShuffleItems
        {
            get { throw new NotImplementedException(); }

        }

        public object ParentId
        {
            get { throw new NotImplementedException(); }

        }

        public int PlayOrder
        {
            get { throw new NotImplementedException(); }

        }

        #endregion

        #region IMedia Members

        public DateTime AddedTime
        {
            get { throw new NotImplementedException(); }
        }

        public DateTime ModifiedTime
        {
            get { throw new NotImplementedException(); }
        }

        public byte[] SmartCriteria
        {
            get { throw new NotImplementedException(); }
        }

        public byte[] SmartInfo
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IPlaylist Members

        public bool IsAppleMusic
        {
            get { return false; }
        }

        #endregion
    }
}
