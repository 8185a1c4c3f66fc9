/*
 * Represents one playlist as an id, a name and a PlaylistItems list of track ids. It is built
 * either from a Syromex.iTunes playlist, as MusicManager.OnLoad does, or from an id, a name and a
 * MusicDetail array. Each member becomes a PlaylistItem holding only the track id; no Music
 * objects are linked here. Kind, Attributes and Category return fixed values.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using ZALRELIN.Device.Backup;

    class Playlist : DataItem<Playlist.ListRecord>, IPlaylist, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Stays null when the source has no items, so both Items properties can return null.
        /// </summary>
        PlaylistItems items;

        public Playlist(Syromex.iTunes.Playlist playList)
        {
            // The library id is cast to int; MusicManager.OnLoad overwrites it with its own
            // numbering right after construction.
            Record.id = (int)playList.Id;
            Record.name = playList.Name;
            if (playList.Items != null)
            {
                if (playList.Items.Count > 0)
                {
                    items = new PlaylistItems(this);
                    // Items keep the library playlist's order, and PlaylistItem gives each one a
                    // random item id.
                    foreach (Syromex.iTunes.PlaylistItem p in playList.Items)
                    {
                        PlaylistItem i = new PlaylistItem(p.TrackId);
                        items.Add(i);
                    }
                }
            }
        }
        /// <summary>
        /// Builds from MusicDetail entries using only their ID; a null or empty array leaves items
        /// null.
        /// </summary>
        public Playlist(int id, string name, MusicDetail[] tracks)
        {
            Record.id = id;
            Record.name = name;
            if (tracks != null && tracks.Length > 0)
            {
                items = new PlaylistItems(this);
                foreach (MusicDetail p in tracks)
                {
                    PlaylistItem i = new PlaylistItem(p.ID);
                    items.Add(i);
                }
            }
        }

        #region IObjectIdKeyDataItem Members

        /// <summary>
        /// Returns the id boxed as an int, matching the int Id property.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        #region IBaseFolder Members

        IPlaylistItems IPlaylist.Items
        {
            get { return items; }
        }

        #endregion

        #region IPlaylist Members

        /// <summary>
        /// MusicManager.OnLoad sets this to renumber playlists.
        /// </summary>
        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string Title
        {
            get { return this.Record.name; }
            set { this.Record.name = value; }
        }

        /// <summary>
        /// Always Normal, whatever kind the library playlist had.
        /// </summary>
        public PlaylistKind Kind
        {
            get { return PlaylistKind.Normal; }
        }

        #endregion

        #region IPlaylist Members

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Playlist; }
        }

        public PlaylistItems Items
        {
            get { return items; }
        }

        #endregion

        #region IPlaylist Members


        public bool IsSmart
        {
            get { throw new System.NotImplementedException(); }
        }

        public bool IsFolder
        {
            get { throw new System.NotImplementedException(); }
        }

        public bool Shuffled
        {
            get { throw new System.NotImplementedException(); }
        }

        public bool ShuffleItems
        {
            get { throw new System.NotImplementedException(); }
        }

        public object ParentId
        {
            get { throw new System.NotImplementedException(); }
        }

        public int PlayOrder
        {
            get { throw new System.NotImplementedException(); }
        }

        public DateTime AddedTime
        {
            get { throw new System.NotImplementedException(); }
        }

        public DateTime ModifiedTime
        {
            get { throw new System.NotImplementedException(); }
        }

        public byte[] SmartCriteria
        {
            get { throw new System.NotImplementedException(); }
        }

        public byte[] SmartInfo
        {
            get { throw new System.NotImplementedException(); }
        }

        #endregion

        #region IMedia Members

        public IAsyncTask GetThumbnail(System.IO.Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new System.NotImplementedException();
        }

        #endregion

        #region IMobileItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region class ListRecord
        public class ListRecord : DataRecord
        {
            public int id;
            public string name;
        }
        #endregion
    }
}
