/*
 * Keeps the playlists of one MusicManager, which fills this list while it loads the library; the
 * list's own OnLoad reads nothing and reports success. Lookups by id scan linearly, the IPlaylists
 * members forward to the base list, and Add and both Save overloads throw NotImplementedException.
 */
using System;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.iTunesBackup
{
    class Playlists : ZALRELIN.Device.Backup.ReadSyncDataItemList<Playlist, IPlaylist>, IPlaylists
    {
        private MusicManager owner;

        public Playlists(MusicManager owner)
        {
            this.owner = owner;
        }

        IPlaylist IPlaylists.Find(object id)
        {
            // Unboxes to int, so only a boxed int id works; a long throws InvalidCastException.
            return this.Find((int)id);
        }

        /// <summary>
        /// Returns the first playlist with that id, or null when none matches.
        /// </summary>
        public Playlist Find(int id)
        {
            foreach (Playlist t in this)
            {
                if (t.Id == id)
                {
                    return t;
                }
            }
            return null;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Save | MobileSyncMethods.ClearAll; }
        }

        public IPlaylist Add(string name)
        {
            throw new NotImplementedException();
        }

        #region IMobileSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region IMobileReadSync Members

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// MusicManager.OnLoad does the loading, so nothing is read here.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        #endregion

        #region IList<IPlaylist> Members

        bool IPlaylists.Contains(IPlaylist value)
        {
            return this.Contains(value);
        }

        void IPlaylists.Clear()
        {
            this.Clear();
        }
        bool IPlaylists.Remove(IPlaylist value)
        {
            return this.Remove(value);
        }

        void IPlaylists.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IPlaylist IPlaylists.this[int index]
        {
            get { return this[index]; }
        }

        #endregion

    }
}
