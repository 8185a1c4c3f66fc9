/*
 * Keeps every playlist of the backup and stores them with their entries in one property list
 * through the device's file manager. Loading rebuilds playlists and entries from saved records and
 * marks them unchanged; saving collects the playlists' records and accepts changes only after a
 * successful write. New playlists get ids from a counter that loading raises.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    using Path = System.IO.UnixPath;

    internal class Playlists : ReadWriteSyncItemList<Playlist, IPlaylist>, IPlaylists {
        private BackupDevice device;

        private const string PlayListName = "Playlist.list";

        /// <summary>
        /// Highest playlist id seen so far; raised by OnLoad and pre-incremented by Add.
        /// </summary>
        private int maxId;

        internal Playlists(BackupDevice device) {
            this.device = device;
        }

        /// <summary>
        /// The list is emptied first; when LoadPList returns null it stays empty and loading still
        /// succeeds. Playlists and entries are added with ListAdd and then accepted, so loaded data
        /// does not count as changed, and building each entry also raises PlaylistItem's shared id
        /// counter.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState) {
            base.ListClear();
            PlaylistContent plist = this.device.FileManager.LoadPList<PlaylistContent>(PlayListName);
            if (plist != null) {
                foreach (PlaylistRecord playRecord in plist.Playlists) {
                    Playlist folder = new Playlist(this, playRecord);
                    if (folder.Id > this.maxId)
                        this.maxId = folder.Id;
                    this.ListAdd(folder);
                    folder.AcceptChanges();
                    foreach (PlaylistItemRecord itemRecord in playRecord.Items) {
                        PlaylistItem item = new PlaylistItem(folder, itemRecord);
                        folder.Items.ListAdd(item);
                        item.AcceptChanges();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// AcceptChanges runs only when SavePList returns true, so a failed write leaves the
        /// playlists marked changed.
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState) {
            PlaylistContent plist = new PlaylistContent();
            plist.Playlists = this.GetRecords<PlaylistRecord>();
            bool retval = this.device.FileManager.SavePList(PlayListName, plist);
            if (retval)
                this.AcceptChanges();
            return retval;
        }

        #region IPlaylists
        /// <summary>
        /// id must be a boxed int; unboxing any other type throws InvalidCastException.
        /// </summary>
        IPlaylist IPlaylists.Find(object id) {
            return this.Find((int)id);
        }

        /// <summary>
        /// Linear search returning the first playlist with the id, or null.
        /// </summary>
        public Playlist Find(int id) {
            foreach (Playlist list in this) {
                if (list.Id == id) {
                    return list;
                }
            }
            return null;
        }

        public IPlaylist Add(string name) {
            Playlist retval = new Playlist(this, name);
            // maxId is raised by OnLoad to the highest loaded id, so new ids do not repeat loaded ones.
            retval.Id = ++this.maxId;
            this.Add(retval);
            return retval;
        }

        #region ICollection<IPlaylist> implementations
        bool IPlaylists.Contains(IPlaylist value) {
            return base.Contains(value);
        }

        void IPlaylists.Clear() {
            base.Clear();
        }

        bool IPlaylists.Remove(IPlaylist value) {
            return base.Remove(value);
        }
        #endregion

        #region IList<IPlaylist> implementations
        void IPlaylists.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        IPlaylist IPlaylists.this[int index] {
            get { return base[index]; }
        }
        #endregion
        #endregion
    }
}
