/*
 * Collection of Playlist objects for one MusicManager. MusicManager.OnLoad fills it through Add,
 * and MusicManager.Playlists copies selected entries into a fresh instance. The explicit
 * IPlaylists members forward to the ReadSyncDataItemList base.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using ZALRELIN.Device.Backup;

    class Playlists : ReadSyncDataItemList<Playlist, IPlaylist>, IPlaylists
    {
        MusicManager owner;

        public Playlists(MusicManager owner)
        {
            this.owner = owner;
        }

        #region IMobileListSync Members


        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.WriteOnly | MobileSyncMethods.ReadOnly; }
        }

        #endregion

        #region IPlaylists Members

        IPlaylist IPlaylists.Find(object id)
        {
            // id must be a boxed int, otherwise the cast throws InvalidCastException.
            return this.Find((int)id);
        }

        /// <summary>
        /// Linear search returning the first playlist with the id, or null if none has it.
        /// </summary>
        public Playlist Find(int id)
        {
            foreach (Playlist list in this)
            {
                if (list.Id == id)
                    return list;
            }
            return null;
        }

        public IPlaylist Add(string name)
        {
            throw new NotImplementedException();
        }

        IPlaylist IPlaylists.this[int index]
        {
            get { return base[index]; }
        }

        bool IPlaylists.Contains(IPlaylist value)
        {
            return base.Contains(value);
        }

        void IPlaylists.Clear()
        {
            base.Clear();
        }

        bool IPlaylists.Remove(IPlaylist value)
        {
            return base.Remove(value);
        }

        void IPlaylists.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        #endregion

        #region IMobileListSync Members

         public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Task
        /// <summary>
        /// Reports success without reading anything, since MusicManager adds the entries from
        /// outside.
        /// </summary>
        protected override bool  OnLoad(AsyncTask task, object userState)
        {
            return true;
            
        }
        #endregion
    }
}
