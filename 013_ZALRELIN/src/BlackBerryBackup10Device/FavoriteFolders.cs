/*
 * Holds a PhotoManager's favorite folders as a data item list, and each FavoriteFolder is built
 * with the owning manager and a Guid id. Adding and Guid lookup work. The load, commit and sync
 * members return null instead of a task, and the explicit interface members forward to the base
 * list.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using BlackBerryBackupDevice.Types;
    using Multimedia.Device.MTP;
    using Multimedia.Device.MTP.Types;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using ZALRELIN = Multimedia;

    internal class FavoriteFolders : ZALRELIN.Device.DataItemList<FavoriteFolder, IFavoriteAlbum>, IFavoriteAlbumCollection, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private PhotoManager owner;
        private ZGK syncState;

        public FavoriteFolders(PhotoManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns null rather than a task, as do the other sync members here, so a caller must
        /// check the result before using it.
        /// </summary>
        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            return null;
        }

        public ITK NHB(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            return null;
        }

        public ITK Z(bool value)
        {
            return null;
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            return null;
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler completed, ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, Object state)
        {
            return null;
        }

        /// <summary>
        /// Uses GCI.Normal as the kind.
        /// </summary>
        public IFavoriteAlbum I(Object id, String title)
        {
            return this.I(id, GCI.Normal, title);
        }

        /// <summary>
        /// The id is unboxed to Guid, so any other type throws InvalidCastException. The folder is
        /// added before it is returned, with no check for an existing id.
        /// </summary>
        public IFavoriteAlbum I(Object id, GCI kind, String title)
        {
            FavoriteFolder folder = new FavoriteFolder(this.owner, (Guid)id, kind, title);
            this.Add(folder);
            return folder;
        }

        IFavoriteAlbum IFavoriteAlbumCollection.OD(Object id) => this.OD((Guid)id);

        /// <summary>
        /// Linear scan in list order; returns the first folder whose NHB equals the id, or null
        /// when none does.
        /// </summary>
        public IFavoriteAlbum OD(Guid id)
        {
            foreach (FavoriteFolder folder in this)
            {
                if (folder.NHB.Equals(id))
                {
                    return folder;
                }
            }
            return null;
        }

        /// <summary>
        /// Reports read-only access, while CB reports Both.
        /// </summary>
        public DHK BB => DHK.Read;

        public ZGK SyncState => this.syncState;

        public AHK CB => AHK.Both;

        /// <summary>
        /// Enumerates typed IFavoriteAlbum items through the generic enumerator.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<IFavoriteAlbum>)this).GetEnumerator();
        }

        bool IFavoriteAlbumCollection.QN(IFavoriteAlbum item)
        {
            return base.Contains(item);
        }

        void IFavoriteAlbumCollection.Clear()
        {
            base.Clear();
        }

        bool IFavoriteAlbumCollection.RN(IFavoriteAlbum item)
        {
            return base.Remove(item);
        }

        void IFavoriteAlbumCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IFavoriteAlbum IFavoriteAlbumCollection.this[int index] => base[index];

        int ISyncVersioned.SyncVersion => base.SyncVersion;
    }
}
